/*
 * Writes the flight plan's route to a file in one of two plain-text formats, then announces each
 * export through the speech manager. The first export counts the points it will write, then writes
 * fixed blocks of lines for the departure airport, an optional SID end point, each route waypoint
 * except the top-of-climb marker, and the destination airport. The second export writes origin,
 * destination and cruise-altitude lines, then one "W" line per display waypoint chosen by its
 * visibility state, with airway legs tagged high or low. Both build the whole text in a
 * StringBuilder and open the file only at the end, so an exception while building leaves any
 * existing file untouched. A helper builds a two-digit-suffixed file name that avoids names
 * already in a given list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;
using System.Data.Entity;
using System.IO;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;
using Microsoft.VisualBasic;
using System.Globalization;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Writes a header, a point count, then one block of lines per point, each block ending in
        /// DISCONTINUITY marker lines and a coordinates line formatted by ToPMDGRteString.
        /// </summary>
        public void ExportToPMDG_Rte_File(string FilePath)
        {
            StringBuilder RteStr = new System.Text.StringBuilder();
            RteStr.AppendLine(";FMC File derived from P2Atools " + AppSettings.AIRACCycle);
            StringBuilder stateInfo = RteStr.AppendLine("");
            // The count starts at the route waypoints plus two for the departure and destination
            // airports, so five route waypoints give 7.
            int numwpts = route.Wpts.Count + 2; //add 2 to upate for origin/dest airports
            // The loop below skips the top-of-climb marker, so it is taken off the count.
            if (route.Wpts.FindIndex(wpt => wpt.Identifier == "T/C") > -1) //don't count TOC marker
            {
                numwpts--;
            }

            // The SID end point gets its own block only when the route is empty or it differs from
            // the first route waypoint; with five route waypoints and a SID ending elsewhere the
            // count becomes 8.
            if (ActiveSID != null)
            {
                //add 1 if SID last wpt is not the same as the first route Wpt
                if (route.Wpts.Count == 0 || ActiveSID.NamedWpts.Last().Identifier != route.Wpts.First().Identifier)
                {
                    numwpts = numwpts + 1;
                }
            }
            // Mirror test for the STAR: with an empty route an active STAR always adds one.
            if (ActiveSTAR != null)
            {
                //add 1 if STAR first wpt is not the same as the last route Wpt
                if (route.Wpts.Count == 0 || ActiveSTAR.NamedWpts.First().Identifier != route.Wpts.Last().Identifier)
                {
                    numwpts = numwpts + 1;
                }

            }

            StringBuilder numberPoints = RteStr.AppendLine(numwpts.ToString());
            StringBuilder emptyLine = RteStr.AppendLine("");
            StringBuilder origingIdent = RteStr.AppendLine(DepartureAirportICAO);
            StringBuilder disSIDwpt = RteStr.AppendLine("DISCONTINUITY");
            StringBuilder sidfirstwpt = RteStr.AppendLine("(V)");
            // The departure coordinates line carries the airport elevation as its last field.
            RteStr.AppendLine("A|DEP|RW|APT0|" + ToPMDGRteString(DepartureAirport.Position) + "|" + DepartureAirport.Elevation);
            RteStr.AppendLine("DISCONTINUITY");
            StringBuilder iidentline2 = RteStr.AppendLine("DISCONTINUITY");
            StringBuilder iidentline3 = RteStr.AppendLine("DISCONTINUITY");
            StringBuilder iidentline4 = RteStr.AppendLine("");
            StringBuilder iidentline5 = RteStr.AppendLine("DISCONTINUITY");
            StringBuilder iidentline6 = RteStr.AppendLine(DepartureAirport.Elevation.ToString());
            StringBuilder iidentline7 = RteStr.AppendLine("*");
            RteStr.AppendLine("DISCONTINUITY");
            RteStr.AppendLine("DISCONTINUITY");

            // Same test as in the count above, so this block is written exactly when it was
            // counted.
            if (ActiveSID != null && (route.Wpts.Count == 0 || ActiveSID.NamedWpts.Last().Identifier != route.Wpts.First().Identifier))
            {
                Wpt Endpt = ActiveSID.NamedWpts.Last();
                // The via becomes an airway name only when the first route waypoint is reached by
                // airway and DataMgr lists the SID end fix on that airway; otherwise it stays
                // "(V)".
                string viaStr = "(V)"; //Initially (V), then changed to the airway name if possible below
                if (route.Wpts.Count > 0)
                {
                    if (route.Wpts.First().ViaType == RouteVia.viaAirway)
                    {
                        if (DataMgr.GetAirwayWpts(route.Wpts.First().viaName).Any(wpt => wpt.Identifier == Endpt.Identifier))
                        {
                            viaStr = route.Wpts.First().viaName;
                        }
                    }
                }
                     

                StringBuilder wat28th = RteStr.AppendLine(Endpt.Identifier);
                RteStr.AppendLine("*");
                StringBuilder viastr = RteStr.AppendLine(viaStr);
                // Unlike the airport blocks, the SID end line ends with the point's target
                // altitude rather than an elevation.
                StringBuilder sidEndPosition = RteStr.AppendLine("A|DEP|RW|APT0|" + ToPMDGRteString(Endpt.Position) + "|" + Endpt.TargetAltitude);
                StringBuilder iidentline5a = RteStr.AppendLine("DISCONTINUITY");
                StringBuilder iidentline4a = RteStr.AppendLine("DISCONTINUITY");
                RteStr.AppendLine("DISCONTINUITY");
                StringBuilder emptyLine2 = RteStr.AppendLine("");
            }
            


            // Each block names the via of the next waypoint, the leg leaving this point. For route
            // A then B reached by airway J10, A's block gets "J10" and B, being last, gets "(V)".
            for (int n = 0; n <= (route.Wpts.Count - 1); n++)
            {


                if (route.Wpts[n].Identifier != "T/C")
                {
                    var pmdgwpt = route.Wpts[n];
                    string viaStr = "(V)";
                    // The last waypoint has no following leg and keeps "(V)".
                    if(n+1 < route.Wpts.Count)
                    {
                        if(!string.IsNullOrEmpty(route.Wpts[n + 1].Via))
                        {
                             viaStr = route.Wpts[n + 1].viaName;
                        }
                    }

                    // A next waypoint can have Via set but an empty viaName, so this falls back to
                    // "(V)".
                    if(string.IsNullOrEmpty(viaStr))
                    {
                        viaStr = "(V)";
                    }

                    
                    RteStr.AppendLine(pmdgwpt.Identifier);
                    // Airports placed inside the route get DISCONTINUITY in this line where other
                    // waypoints get "*".
                    if (pmdgwpt.Type == WptType.Airport)
                    {
                        StringBuilder dca = RteStr.AppendLine("DISCONTINUITY");
                    }
                    else
                    {
                        RteStr.AppendLine("*");
                    }
                    StringBuilder vstr27 = RteStr.AppendLine(viaStr);
                    StringBuilder pmdgwptinfo = RteStr.AppendLine("A|DEP|RW|APT0|" + ToPMDGRteString(pmdgwpt.Position) + "|" + pmdgwpt.TargetAltitude);
                    RteStr.AppendLine("DISCONTINUITY");
                    StringBuilder wptDiscontinuity = RteStr.AppendLine("DISCONTINUITY");
                    StringBuilder wptDiscontinuity2 = RteStr.AppendLine("DISCONTINUITY");
                    StringBuilder emptyLine3 = RteStr.AppendLine("");

                }
            }


            // The destination block has its own fixed layout, including a "1/2FP" line and the
            // airport elevation near its end.
            StringBuilder iidentline2a = RteStr.AppendLine(DestinationAirportICAO);
            StringBuilder iidentline3a = RteStr.AppendLine("DISCONTINUITY");
            StringBuilder iidentline4aa = RteStr.AppendLine(("*"));
            RteStr.AppendLine("A|DEP|RW|APT0|" + ToPMDGRteString(DestinationAirport.Position) + "|" + DestinationAirport.Elevation);
            RteStr.AppendLine("DISCONTINUITY");
            StringBuilder iidentline5c = RteStr.AppendLine(("DISCONTINUITY"));
            StringBuilder iidentline5d = RteStr.AppendLine(("DISCONTINUITY"));

            RteStr.AppendLine("1/2FP");
            StringBuilder iidentelev = RteStr.AppendLine(DestinationAirport.Elevation.ToString());
            RteStr.AppendLine("*");
            StringBuilder iidentline5e = RteStr.AppendLine(("DISCONTINUITY"));
            StringBuilder iidentline5b = RteStr.AppendLine(("DISCONTINUITY"));
            RteStr.AppendLine((""));
            

            // StreamWriter overwrites an existing file and uses UTF-8 by default.
            using (StreamWriter outputFile = new StreamWriter(FilePath))
            {
                outputFile.Write(RteStr.ToString());
                outputFile.Close();
            }


            // The exported file's name, without its folder, is announced as an information phrase.
            SpeechExchangeMgr.PublishPhrase("FMC File " + Path.GetFileName(FilePath) + " exported.", "", SpeechExchangeEventType.PublishInfo);

        }

        /// <summary>
        /// Sorts the caller's list in place, then looks for the first free two-digit suffix. Every
        /// entry must be at least eight characters long, or Substring(8) throws. For "ABCDEFGH"
        /// with the list ["ABCDEFGH01"]: j=1 reads "01" as 1, but "ABCDEFGH01" is taken, so
        /// nMatches becomes 1. The fallback below then raises nMatches past 01, giving
        /// "ABCDEFGH02".
        /// </summary>
        private String MakeUniqueTFDiPMSGName(string FileName, List<string> FileNames)
        {
            int nMatches = 0;
            if(FileNames.Count() > 0)
            {
                FileNames.Sort();
                for (int j = 1; j <= (FileNames.Count()); j++)
                {
                    // Conversion.Val reads the leading number after the eighth character. Entries
                    // without a positive number there offer no suffix, though they still add to
                    // nMatches.
                    if (Conversion.Val(FileNames[j - 1].Substring(8)) > 0.0d)
                    {
                        if (FileNames.Contains(FileName + j.ToString().PadLeft(2, '0')) == false)
                        {
                            FileName += j.ToString().PadLeft(2, '0');
                            break;
                        }
                    }
                    nMatches += 1;
                }
            }

            // A length of 8 means no suffix was added in the loop, so the count of entries scanned
            // becomes the suffix instead, raised past any suffix already in the list. With three
            // entries and none free, the result ends in "04".
            if(FileName.Length == 8)
            {
                while (FileNames.Contains(FileName + nMatches.ToString().PadLeft(2, '0')))
                {
                    nMatches += 1;
                }
                FileName += nMatches.ToString().PadLeft(2, '0');
            }

            return FileName;
        }
        
        /// <summary>
        /// Writes a header of fixed lines and origin, destination and cruise altitude, then one
        /// line per chosen display waypoint, and closes with a blank line and "-1", written in
        /// Latin-1.
        /// </summary>
        public void ExporttoTFDiFile(string filePath)
        {
            StringBuilder msGfms = new System.Text.StringBuilder();
            msGfms.AppendLine("A");
            StringBuilder isrAset2 = msGfms.AppendLine("1");

            StringBuilder oriCprD = msGfms.AppendLine("ORIGIN " + DepartureAirportICAO + " CO");
            StringBuilder destairpro = msGfms.AppendLine("DESTINATION " + DestinationAirportICAO + " JW 000");
            // The cruise altitude is written with the default ToString of its type.
            StringBuilder cruisealt2 = msGfms.AppendLine("CRUISE_ALT " + CruiseAltitude.ToString() + " NO");
            StringBuilder extraline = msGfms.AppendLine("R");
            List<Wpt> LegState = new List<Wpt>();

            // The setting decides whether SID and STAR legs are included. Both filters keep
            // visible legs, arc anchors, and completed legs whose via is not Settings.NoVia.
            if (AppSettings.ExportSIDSTARWaypoints)
            {
                LegState = DisplayRoute.Where(wpt => wpt.DisplayState == LegVisibilityState.VisibleActive || wpt.DisplayState == LegVisibilityState.VisibleDisplayOnly || wpt.DisplayState == LegVisibilityState.SIDSTARActive || wpt.DisplayState == LegVisibilityState.SIDSTARDisplayOnly || (wpt.DisplayState == LegVisibilityState.Anchor && wpt.Type == WptType.ArcAnchor) || (wpt.DisplayState == LegVisibilityState.Completed && wpt.Via != Settings.NoVia)).ToList();
            }
            else
            {
                LegState = DisplayRoute.Where(wpt => wpt.DisplayState == LegVisibilityState.VisibleActive || wpt.DisplayState == LegVisibilityState.VisibleDisplayOnly || (wpt.DisplayState == LegVisibilityState.Anchor && wpt.Type == WptType.ArcAnchor) || (wpt.DisplayState == LegVisibilityState.Completed && wpt.Via != Settings.NoVia)).ToList();
            }

            


            foreach (Wpt wpt in LegState)
            {

                string pointtype = "";
                // A leg is written as an airway when its via is not "(V)". When SID and STAR
                // export is on, a via that starts with a procedure prefix such as "SID" or "STAR"
                // is written as a plain point instead. With the setting off, every via other than
                // "(V)" takes this branch.
                if(wpt.Via != "(V)" && (!AppSettings.ExportSIDSTARWaypoints || !(wpt.Via.StartsWith("SID") || wpt.Via.StartsWith("STAR") || wpt.Via.StartsWith("APP") || wpt.Via.StartsWith("RWY") || wpt.Via.StartsWith("TRANS") || wpt.Via.StartsWith("IAP") || wpt.Via.StartsWith("VECT"))))
                {
                    pointtype = "AIRWAY";
                    string airwayLevel = "";

                    // The level comes from the via's first letter: J, Q or U give HIGH, so "J80"
                    // is high; every other letter gives LOW, so "V16" is low.
                    switch (wpt.Via.First())
                    {
                        case 'J':
                        case 'Q':
                        case 'U':
                            airwayLevel = "HIGH";
                            break;
                        case 'V':
                        case 'A':
                        case 'T':
                            airwayLevel = "LOW";
                            break;
                        default:
                            airwayLevel = "LOW";
                            break;
                    }

                    // Latitude and longitude use the invariant culture, so a decimal point is
                    // written whatever the system culture.
                    msGfms.AppendLine("W" + " " + pointtype + " " + airwayLevel + " " + wpt.Identifier + " " + Convert.ToString(wpt.Position.Latitude, CultureInfo.InvariantCulture) + " " + Convert.ToString(wpt.Position.Longitude, CultureInfo.InvariantCulture) + " " + wpt.Via + " ");
                }
                else
                {
                    // Plain points are typed by waypoint kind. The departure and destination
                    // airports, and kinds not listed here, leave pointtype empty and are dropped
                    // by the check below.
                    switch (wpt.Type)
                    {
                        case WptType.Waypoint:
                        case WptType.Terminal_Waypoint:
                        case WptType.Named:
                        case WptType.UnNamed:
                        case WptType.ArcAnchor:
                        case WptType.TERPLeg:
                            pointtype = "INTERNAL";
                            break;
                        case WptType.VOR:
                        case WptType.NDB:
                        case WptType.Terminal_NDB:
                            pointtype = "VORDME";
                            break;
                        case WptType.Airport:
                            {
                                if(wpt.Identifier != DepartureAirportICAO && wpt.Identifier != DestinationAirportICAO )
                                {
                                    pointtype = "AIRPORT";
                                }
                                break;
                            }
                        case WptType.UserDefined:
                            pointtype = "USER";
                            break;
                    }

                    if(String.IsNullOrEmpty(pointtype) == false)
                    {
                        msGfms.AppendLine("W" + " " + pointtype + " " + wpt.Identifier + " " + Convert.ToString(wpt.Position.Latitude, CultureInfo.InvariantCulture) + " " + Convert.ToString(wpt.Position.Longitude, CultureInfo.InvariantCulture) + " ");
                    }
                }
            }

            // A blank line followed by "-1" ends the waypoint list.
            StringBuilder approach = msGfms.AppendLine(String.Empty);
            StringBuilder empty2 = msGfms.AppendLine("-1");

            // The file is overwritten and written in ISO-8859-1, so characters outside Latin-1
            // cannot be stored as they are.
            using (StreamWriter outputFile = new StreamWriter(filePath, false, Encoding.GetEncoding("iso-8859-1")))
            {
                outputFile.Write(msGfms.ToString());
                outputFile.Close();
            }


            // Announced the same way as the first export, using the file name without its folder.
            SpeechExchangeMgr.PublishPhrase("FMC File " + Path.GetFileName(filePath) + " exported.", "", SpeechExchangeEventType.PublishInfo);
        }

        
    }
}
