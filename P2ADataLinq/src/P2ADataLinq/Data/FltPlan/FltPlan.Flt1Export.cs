/*
 * Writes the flight plan's route to a text file made of bracketed sections: a header with a UTC
 * creation stamp, one [WAYPOINT] block per kept waypoint, empty [USR], an [RTE] list and
 * [SCHEDULE]. ExportToFlt1File copies DisplayRoute, filters it by waypoint type and the
 * ExportSIDSTARWaypoints setting, then walks the filtered list twice with the same type and
 * country-code mapping. The whole text is built in memory and written in one go in ISO-8859-1,
 * after which a success phrase is published through SpeechExchangeMgr.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.DataModel;
using static P2ADataLinq.AppSettings;

namespace P2ADataLinq.Data.FltPlan
{
    public class FltPlan : NotifyPropertyChangedBase
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public FltPlanType Type { get; set; }

        /// <summary>
        /// Source of every exported waypoint; it must be non-null before export, since AddRange
        /// throws on a null collection.
        /// </summary>
        public List<Wpt> DisplayRoute;

        /// <summary>
        /// The target file is overwritten rather than appended to, and nothing is written until the
        /// full text has been built.
        /// </summary>
        public void ExportToFlt1File(string FilePath)
        {
            StringBuilder sbFltPlan = new StringBuilder();
            sbFltPlan.AppendLine($"[FLIGHTPLAN]");
            sbFltPlan.AppendLine($"[VERSION2]");
            // The time is converted to UTC but formatted with the current culture's default
            // pattern, with a literal Z appended.
            sbFltPlan.AppendLine($"CREATIONDATE={DateTime.Now.ToUniversalTime().ToString()}Z");
            sbFltPlan.AppendLine($"");
            // Filtering runs on this separate list so DisplayRoute keeps its MISC, DirToFix,
            // transition and break entries.
            List<Wpt> WaypointListClone = new List<Wpt>();
            WaypointListClone.AddRange(DisplayRoute);
            int nbraddedwpts = WaypointListClone.RemoveAll(x => (x.Type == WptType.MISC || x.Type == WptType.DirToFix));
            // With the setting off, a route Airport, RwyTransition, SegmentBreak, VOR exports as
            // Airport, VOR; with it on, it exports as Airport, RwyTransition, VOR.
            if (!(AppSettings.ExportSIDSTARWaypoints))
            {
                WaypointListClone.RemoveAll(x => (x.Type == WptType.RwyTransition || x.Type == WptType.SegmentBreak));
            }
            else
            {
                int nbrremoved = WaypointListClone.RemoveAll(x => (x.Type == WptType.SegmentBreak));
            }
            foreach (Wpt wpt in WaypointListClone)
            {
                sbFltPlan.AppendLine($"[WAYPOINT]");
                sbFltPlan.AppendLine($"WpName={wpt.Identifier}");
                string TypeStr = "";
                string CountryCode = "";
                // Airport and Runway map to AIRPORT, VOR and NDB keep their names, and everything
                // else maps to INT. The direct casts need Tag to match the waypoint type or they
                // throw; the country code stays empty when no source is found.
                switch (wpt.Type)
                {
                    case WptType.Airport:
                        TypeStr = "AIRPORT";
                        CountryCode = ((Airport)wpt.Tag).CountryCode;
                        break;
                    case WptType.Runway:
                        TypeStr = "AIRPORT";
                        // Country code falls back from the runway's airport, to an Airport tag, to
                        // a lookup by identifier, and stays empty if all three fail.
                        if (wpt.Tag is Runway r)
                        {
                            CountryCode = r._Airport.CountryCode;
                        }
                        else if (wpt.Tag is Airport a)
                        {
                            CountryCode = a.CountryCode;
                        }
                        else if (DataMgr.GetAirport(wpt.Identifier) is Airport ap)
                        {
                            CountryCode = ap.CountryCode;
                        }
                        break;
                    case WptType.VOR:
                        TypeStr = "VOR";
                        CountryCode = ((VOR)wpt.Tag).CountryCode;
                        break;
                    case WptType.NDB:
                        TypeStr = "NDB";
                        CountryCode = ((NDB)wpt.Tag).CountryCode;
                        break;
                    case WptType.NavFix:
                        TypeStr = "INT";
                        CountryCode = ((NavFix)wpt.Tag).CountryCode;
                        break;
                    case WptType.TERPLeg:
                        TERPLeg leg = (TERPLeg)wpt.Tag;
                        NavFix nf = null;
                        // The navaid fix id wins over the plain fix id; a null id compares false
                        // against zero and is skipped, so NavaidNavFixId null with NavFixId 42
                        // looks up fix 42.
                        if (leg.NavaidNavFixId > 0)
                        {
                            nf = DataMgr.GetNavFix(leg.NavaidNavFixId.Value);
                        }
                        else if (leg.NavFixId > 0)
                        {
                            nf = DataMgr.GetNavFix(leg.NavFixId.Value);
                        }
                        if (nf!=null)
                        {
                            CountryCode = nf.CountryCode;
                        }                            
                        TypeStr = "INT";
                        break;
                    // Kept runway transitions land here, exported as INT with an empty country
                    // code.
                    default:
                        TypeStr = "INT";
                        break;
                }
                sbFltPlan.AppendLine($"WpType=" + TypeStr);
                sbFltPlan.AppendLine($"WpCountryCode=" + CountryCode);
                // Coordinates use the invariant culture, so the decimal separator is always a dot
                // whatever the machine's culture settings.
                sbFltPlan.AppendLine($"Lat={wpt.Position.Latitude.ToString(CultureInfo.InvariantCulture)}");
                sbFltPlan.AppendLine($"Lon={wpt.Position.Longitude.ToString(CultureInfo.InvariantCulture)}");
                sbFltPlan.AppendLine($"");
            }
            // [USR] stays empty; [RTE] starts with the plan's Name on its own line.
            sbFltPlan.AppendLine($"[USR]");
            sbFltPlan.AppendLine($"");
            sbFltPlan.AppendLine($"[RTE]");
            sbFltPlan.AppendLine($"" + Name);
            sbFltPlan.AppendLine($"");
            // Same filtered list in the same order as the waypoint blocks, so both sections list
            // identical waypoints; this mapping must be kept in step with the first loop.
            foreach (Wpt wpt in WaypointListClone)
            {
                string TypeStr;
                string CountryCode = "";
                switch (wpt.Type)
                {
                    case WptType.Airport:
                        TypeStr = "AIRPORT";
                        CountryCode = ((Airport)wpt.Tag).CountryCode;
                        break;
                    case WptType.Runway:
                        TypeStr = "AIRPORT";
                        if (wpt.Tag is Runway r)
                        {
                            CountryCode = r._Airport.CountryCode;
                        }
                        else if (wpt.Tag is Airport a)
                        {
                            CountryCode = a.CountryCode;
                        }
                        else if (DataMgr.GetAirport(wpt.Identifier) is Airport ap)
                        {
                            CountryCode = ap.CountryCode;
                        }
                        break;
                    case WptType.VOR:
                        TypeStr = "VOR";
                        CountryCode = ((VOR)wpt.Tag).CountryCode;
                        break;
                    case WptType.NDB:
                        TypeStr = "NDB";
                        CountryCode = ((NDB)wpt.Tag).CountryCode;
                        break;
                    case WptType.NavFix:
                        TypeStr = "INT";
                        CountryCode = ((NavFix)wpt.Tag).CountryCode;
                        break;
                    case WptType.TERPLeg:
                        TERPLeg leg = (TERPLeg)wpt.Tag;
                        NavFix nf = null;
                        if (leg.NavaidNavFixId > 0)
                        {
                            nf = DataMgr.GetNavFix(leg.NavaidNavFixId.Value);
                        }
                        else if (leg.NavFixId > 0)
                        {
                            nf = DataMgr.GetNavFix(leg.NavFixId.Value);
                        }
                        if (nf != null)
                        {
                            CountryCode = nf.CountryCode;
                        }
                        TypeStr = "INT";
                        break;
                    default:
                        TypeStr = "INT";
                        break;
                }
                // A VOR with identifier ABC and country code K1 produces "1 ABC VOR 0.000000 K1
                // 0.000000 0.000000", followed by a line holding 11.
                sbFltPlan.AppendLine($"1 " + wpt.Identifier + " " + TypeStr + " 0.000000 " + CountryCode + " 0.000000 0.000000");
                sbFltPlan.AppendLine($"11");
            }
            sbFltPlan.AppendLine($"");
            sbFltPlan.AppendLine($"[SCHEDULE]");
            // ISO-8859-1 cannot encode characters outside Latin-1, so such characters in names or
            // identifiers are not written unchanged.
            using (var outfile = new StreamWriter(FilePath, false, Encoding.GetEncoding("iso-8859-1")))
            {
                outfile.Write(sbFltPlan.ToString());
                outfile.Close();
            }
            // Reached only when the write succeeded; an exception from the file write skips this
            // message.
            SpeechExchangeMgr.PublishPhrase($"Flight Plan Export success : {Path.GetFileName(FilePath)}", "", SpeechExchangeEventType.PublishInfo);        
        }
    }
}
