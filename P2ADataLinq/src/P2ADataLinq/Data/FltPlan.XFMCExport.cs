/*
 * Builds a route string from the plan's departure, SID, enroute waypoints, STAR, approach and
 * destination, and writes it to a file. One StringBuilder collects the parts in that order. Later
 * steps read back what earlier steps appended (Contains, EndsWith) so that fixes and airway names
 * are not repeated. AppSettings.ExportSIDSTARWaypoints decides whether procedure fixes are listed
 * one by one or reduced to DCT links. DataMgr lookups drop fixes not found in the navigation data,
 * and a spoken notice follows once the file is written.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.Navigraph;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace P2ADataLinq.Data
{
    public class FltPlan : NotifyPropertyChangedBase
    {
        public FltPlanType Type { get; set; }
        public SID ActiveSID { get; set; }
        public Route route { get; set; }
        public STAR ActiveSTAR { get; set; }
        public Approach ActiveApproach { get; set; }
        /// <summary>
        /// Only the first and last entries are read here: they give the departure and destination
        /// tokens.
        /// </summary>
        public List<Wpt> DisplayRoute;

        public void ExportToXFMCString(string FilePath)
        {
            // With fewer than two display waypoints nothing is written and no notice is published.
            if (DisplayRoute.Count < 2)
                return;

            StringBuilder newRoute = new();

            // The departure identifier opens the string only when the first display waypoint is a
            // runway or an airport.
            if(new WptType[] { WptType.Runway, WptType.Airport }.Contains(DisplayRoute[0].Type))
                newRoute.Append(DisplayRoute[0].Identifier + "/");

            if (ActiveSID != null)
            {
                if(AppSettings.ExportSIDSTARWaypoints)
                {
                    foreach (Wpt wpt in ActiveSID.FullWpts)
                    {
                        // This is a substring test on the whole string, so a fix whose identifier
                        // appears anywhere in it, even inside a longer identifier, is skipped.
                        if (newRoute.ToString().Contains(wpt.Identifier))
                            continue;
                        if (DataMgr.GetNavFix(wpt.Identifier) == null)
                            continue;

                        newRoute.Append(" DCT " + wpt.Identifier);
                    }
                    // The loop adds no slashes of its own, so one "/" closes the SID part. For
                    // example, departure KAAA with fixes A and B gives "KAAA/ DCT A DCT B/".
                    newRoute.Append("/");
                }
                else
                {
                    newRoute.Append(" DCT ");
                    // Last() throws on an empty FullWpts list, so the SID must have at least one
                    // fix here.
                    if ((ActiveSID.FullWpts.Last().Identifier ?? "") != (DisplayRoute[0].Identifier ?? ""))
                        newRoute.AppendFormat(ActiveSID.FullWpts.Last().Identifier + "/");
                }
            }
            
            // last holds the airway currently being written, and lastWpt the identifier of the
            // previous route waypoint. Both steer the airway compression below.
            string last = "";
            string lastWpt = "";
            // route is dereferenced without a check, so it must be set before export.
            for (int i = 0; i <= (route.Wpts.Count - 1); i++)
            {
                Wpt wpt = route.Wpts[i];

                if(i == 0)
                {
                    // This skips the first route fix when the SID part already ended on it.
                    if (newRoute.ToString().EndsWith(wpt.Identifier + "/"))
                        continue;
                }


                // UNKN entries are skipped before lastWpt is updated, so they do not break an
                // airway run.
                if (wpt.Identifier == "UNKN")
                    continue;

                if(wpt.Via == "DCT" && !newRoute.ToString().Contains(" DCT "))
                {
                    if(ActiveSID != null && AppSettings.ExportSIDSTARWaypoints == false)
                        newRoute.Append(" DCT ");
                    else
                        newRoute.Append(" DCT ");
                    last = "";
                }
                else if (wpt.Via == "DCT")
                {
                    newRoute.Append(" DCT ");
                    last = "";
                }
                else if (newRoute.ToString().EndsWith(" DCT "))
                {
                    last = "";
                }
                else
                {
                    bool eval = false;
                    if (!String.IsNullOrEmpty(wpt.Via))
                    {
                        if (String.IsNullOrEmpty(last) || (last ?? "") != (wpt.Via ?? ""))
                        {
                            if (wpt.Via != "DCT")
                            {
                                if (!wpt.Via.Contains("/"))
                                {
                                    // Via names that contain "/" are never written as airway
                                    // tokens.
                                    newRoute.Append(wpt.Via.Trim() + "/");
                                    last = wpt.Via.Trim();
                                    eval = true;
                                }
                            }
                        }
                    }

                    // On a repeated airway, the previous waypoint's "X/" is removed, so only the
                    // last fix of each airway segment stays in the string. Only the trailing
                    // occurrence of that text is removed.
                    if (!eval && !String.IsNullOrEmpty(lastWpt))
                    {
                        if ((last ?? "") == (wpt.Via ?? ""))
                        {
                            string tail = lastWpt + "/";
                            string current = newRoute.ToString();
                            // The character before the match must be '/' or ' ' (or there must be
                            // none), so only a whole token is removed. For example, "J5/ABC/" with
                            // tail "BC/" is left alone. Trace: A, B and C all via J1 give "J1/A/",
                            // then "J1/B/", then "J1/C/".
                            if (current.EndsWith(tail) && (current.Length == tail.Length || current[current.Length - tail.Length - 1] == '/' || current[current.Length - tail.Length - 1] == ' '))
                                newRoute.Length -= tail.Length;
                            eval = true;
                        }
                    }
                    // Reached when Via is empty or contains "/". A DCT link is added only when the
                    // SID/STAR option is on.
                    if (!eval && AppSettings.ExportSIDSTARWaypoints)
                        newRoute.Append(" DCT ");
                }

                // This is set even when the switch below appends nothing, in which case the next
                // removal finds no match.
                lastWpt = wpt.Identifier;

                switch(wpt.Type)
                {
                    // Airports, NDBs, VORs and runways are written without a lookup. Other types
                    // not listed are not written.
                    case WptType.Airport:
                        newRoute.Append(wpt.Identifier + "/");
                        break;
                    case WptType.NDB:
                        newRoute.Append(wpt.Identifier + "/");
                        break;
                    case WptType.VOR:
                        newRoute.Append(wpt.Identifier + "/");
                        break;
                    case WptType.TERPLeg:
                        // TERP legs and named waypoints are written only if a fix with that
                        // identifier is found near the waypoint's position.
                        if(DataMgr.GetNearestNavFix(wpt.Identifier, wpt.Position) != null)
                            newRoute.Append(wpt.Identifier + "/");
                        break;
                    case WptType.Waypoint or WptType.Terminal_Waypoint or WptType.Named:
                        if(DataMgr.GetNearestNavFix(wpt.Identifier, wpt.Position) != null)
                            newRoute.Append(wpt.Identifier + "/");
                        break;
                    case WptType.Runway:
                        newRoute.Append(wpt.Identifier + "/"); 
                        break;
                }
            }

            if(ActiveSTAR != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    foreach (Wpt wpt in ActiveSTAR.FullWpts)
                    {
                        // The STAR's first fix is not repeated when the airway part already ends
                        // on it. The check includes the trailing "/".
                        if (!newRoute.ToString().Trim().EndsWith(wpt.Identifier + "/"))
                        {
                            if (wpt.Identifier != "UNKN")
                                newRoute.Append(" DCT " + wpt.Identifier + "/");
                        }
                    }
                }
                else
                {
                    // Only the STAR's first fix is kept. The trailing " DCT " then links it
                    // straight to the destination.
                    if(!newRoute.ToString().EndsWith(ActiveSTAR.FullWpts.First().Identifier + "/"))
                        newRoute.Append(" DCT " + ActiveSTAR.FullWpts.First().Identifier + "/");
                    newRoute.Append(" DCT ");
                }

            }

            if (ActiveApproach != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    foreach (Wpt wpt in ActiveApproach.FullWpts)
                    {
                        // Approach fixes are appended without duplicate or UNKN checks.
                        newRoute.Append(" DCT " + wpt.Identifier + "/");
                    }
                }
            }
            else
                newRoute.Append(" DCT ");

            // The destination is left out when approach fixes were exported. It carries no
            // trailing "/".
            if (ActiveApproach == null || AppSettings.ExportSIDSTARWaypoints == false)
            {
                if (DisplayRoute.Last().Type == WptType.Runway)
                    newRoute.Append(DisplayRoute.Last().Identifier);
                else if (DisplayRoute.Last().Type == WptType.Airport)
                    newRoute.Append(DisplayRoute.Last().Identifier);
            }

            // The StreamWriter creates or overwrites the file, which then holds only the route
            // string, with no newline.
            using (StreamWriter w = new StreamWriter(FilePath))
            {
                w.Write(newRoute.ToString());
                w.Close();
            }

            // Only the file name, without its folder, is spoken.
            SpeechExchangeMgr.PublishPhrase("Export to " + Path.GetFileName(FilePath) + " is complete.", "", SpeechExchangeEventType.PublishInfo);
        }
    }
}
