/*
 * Answers airway and approach lookups for DataMgr. Path queries take the fixes that
 * GetNavFixesAlongPath returns and keep the segments of the shared AirwaySegments collection that
 * touch them. Queries between two fixes take an airway from GetAirway or GetLoAirway and pick its
 * segments, either the direct hop or, for high airways, a chain walked fix to fix. Approach
 * queries open a P2ADataDB on the base or dynamic connection string and read FINALApproaches.
 * GetApproachCategory maps a procedure type code to a category.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.ExceptionServices;
using Image = System.Drawing.Image;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using System.Windows.Threading;

#endregion




namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        public static List<AirwaySegment> GetAirwaySegmentsAlongPath(GeoPoint Pos1, GeoPoint Pos2, int DistanceOffCenterline)
        {
            List<NavFix> wpts = GetNavFixesAlongPath(Pos1, Pos2, DistanceOffCenterline);

            // A segment qualifies when either end's identifier is among the path fixes. Matching
            // is by identifier text only, so a segment enters the list if just one of its ends
            // lies near the path.
            return AirwaySegments.Where(a => (wpts.Select(b => b.Identifier).Contains(a.Fix1Identifier) || wpts.Select(b => b.Identifier).Contains(a.Fix2Identifier))).ToList();
        }

        public static List<AirwaySegment> GetHiAirwaySegmentsAlongPath(GeoPoint Pos1, GeoPoint Pos2, int DistanceOffCenterline)
        {
            List<NavFix> wpts = GetNavFixesAlongPath(Pos1, Pos2, DistanceOffCenterline);

            // Same match as GetAirwaySegmentsAlongPath, limited to segments whose airway type is
            // Jet.
            return AirwaySegments.Where(a => a.Airway.Type == P2AEnums.AirwayType.Jet && (wpts.Select(b => b.Identifier).Contains(a.Fix1Identifier) || wpts.Select(b => b.Identifier).Contains(a.Fix2Identifier))).ToList();
        }

        public static List<AirwaySegment> GetLoAirwaySegmentsAlongPath(GeoPoint Pos1, GeoPoint Pos2, int DistanceOffCenterline)
        {
            List<NavFix> wpts = GetNavFixesAlongPath(Pos1, Pos2, DistanceOffCenterline);

            // Same match as GetAirwaySegmentsAlongPath, limited to segments whose airway type is
            // Victor.
            return AirwaySegments.Where(a => a.Airway.Type == P2AEnums.AirwayType.Victor && (wpts.Select(b => b.Identifier).Contains(a.Fix1Identifier) || wpts.Select(b => b.Identifier).Contains(a.Fix2Identifier))).ToList();
        }

        public static List<Wpt> GetAirwayWpts(string AirwayIdent)
        {
            List<Wpt> ret = new List<Wpt>();

            var airway = GetAirway(AirwayIdent);
            // An unknown airway yields an empty list rather than null.
            if (airway == null) return ret;

            // Each segment contributes both of its end fixes. Consecutive segments share a fix,
            // and Distinct drops any repeats that NavFix equality treats as equal.
            airway.Segments.SelectMany(a => new NavFix[] { a.Fix1, a.Fix2 }).Distinct().ToList().ForEach(b => ret.Add(new Wpt(b)));
            return ret;
        }

        public static List<AirwaySegment> GetAirwaySegments(string AirwayIdent, string fmFixIdent, string toFixIdent)
        {
            List<AirwaySegment> ret = new List<AirwaySegment>();
            var airway = GetAirway(AirwayIdent, fmFixIdent, toFixIdent);
            if (airway == null) return ret;
            // Only single segments joining the two fixes directly count, in either stored
            // direction. For a stored segment A-B, a request with fmFixIdent B and toFixIdent A
            // still matches it. Fixes two hops apart give an empty list.
            ret = airway.Segments.Where(a => (a.Fix1Identifier == fmFixIdent && a.Fix2Identifier == toFixIdent) || (a.Fix1Identifier == toFixIdent && a.Fix2Identifier == fmFixIdent)).ToList();
            return ret;
        }

        public static List<AirwaySegment> GetHiAirwaySegments(string AirwayIdent, string fix1Ident, string fix2Ident)
        {
            List<AirwaySegment> ret = new List<AirwaySegment>();

            var airway = GetAirway(AirwayIdent, fix1Ident, fix2Ident);
            if (airway == null) return ret;

            // The forward pass starts from each segment beginning at fix1 and follows Fix2 to the
            // next segment's Fix1. For A-B, B-C, C-D with fix1 A and fix2 C, it returns [A-B,
            // B-C]. Each new start discards the previous attempt.
            foreach (var item in airway.Segments.Where(a => a.Fix1Identifier == fix1Ident).ToList())
            {
                ret.Clear();
                ret.Add(item);

                //find the entire airway
                if (item.Fix2Identifier != fix2Ident)
                {
                    // Only the first segment that continues from the current end is followed, so a
                    // branching airway is walked down a single branch.
                    var temp = airway.Segments.Where(a => a.Fix1Identifier == item.Fix2Identifier).FirstOrDefault();
                    while (temp != null)
                    {
                        if (temp.Fix2Identifier == fix2Ident)
                        {
                            ret.Add(temp);
                            break;
                        }

                        ret.Add(temp);
                        temp = airway.Segments.Where(a => a.Fix1Identifier == temp.Fix2Identifier).FirstOrDefault();
                    }
                }

                // Once the chain ends at fix2, the remaining start segments are not tried.
                if (ret.Last().Fix2Identifier == fix2Ident) break;
            }

            // The backward pass runs when no segment starts at fix1 or the forward chain missed
            // fix2. It walks from Fix1 to the previous segment's Fix2. With fix1 C and fix2 A, it
            // returns [B-C, A-B], ordered from fix1 toward fix2, with each segment keeping its
            // stored orientation.
            if (ret.Count == 0 || ret.Last().Fix2Identifier != fix2Ident)
            {
                foreach (var item in airway.Segments.Where(a => a.Fix2Identifier == fix1Ident).ToList())
                {
                    ret.Clear();
                    ret.Add(item);

                    //find the entire airway
                    if (item.Fix1Identifier != fix2Ident)
                    {
                        var temp = airway.Segments.Where(a => a.Fix2Identifier == item.Fix1Identifier).FirstOrDefault();
                        while (temp != null)
                        {
                            if (temp.Fix1Identifier == fix2Ident)
                            {
                                ret.Add(temp);
                                break;
                            }

                            ret.Add(temp);
                            temp = airway.Segments.Where(a => a.Fix2Identifier == temp.Fix1Identifier).FirstOrDefault();
                        }
                    }

                    if (ret.Last().Fix1Identifier == fix2Ident) break;
                }
            }

            // If neither pass reaches fix2, the list from the last attempt is returned as it
            // stands.
            return ret;
        }

        public static List<AirwaySegment> GetLoAirwaySegments(string AirwayIdent, string fix1Ident, string fix2Ident)
        {
            var airway = GetLoAirway(AirwayIdent, fix1Ident, fix2Ident);
            if (airway == null) return new List<AirwaySegment>();

            // Direct-hop match as in GetAirwaySegments, but the airway is looked up through
            // GetLoAirway.
            return airway.Segments.Where(a =>(a.Fix1Identifier == fix1Ident && a.Fix2Identifier == fix2Ident) ||  (a.Fix1Identifier == fix2Ident && a.Fix2Identifier == fix1Ident)).ToList();
        }

        public static List<AirwaySegment> GetHiAirwaySegmentsInRange(GeoPoint pos, int range)
        {
            // Segments are read from the base database, not from the in-memory AirwaySegments
            // collection.
            using (P2ADataDB db = new P2ADataDB(P2ABaseDBConnString))
            {
                var segments = db.AirwaySegments.ToList();

                var navFix = segments.Where(p => true).Distinct().ToList().Where(l => true).Distinct().ToList();

                db.Close();
                db.Dispose();

                return navFix;
            }
        }

        public static List<AirwaySegment> GetLoAirwaySegmentsInRange(GeoPoint pos, int range)
        {
            using (P2ADataDB db = new P2ADataDB(P2ABaseDBConnString))
            {
                var navFix = db.AirwaySegments.ToList().Where(p => true).Distinct().ToList().Where(l => true).Distinct().ToList();

                db.Close();
                db.Dispose();

                return navFix;
            }
        }

        public static P2AEnums.ApproachCategory GetApproachCategory(string type)
        {
            // Upper-casing makes the match case-insensitive, so "ils" counts as Precision. A null
            // type throws here.
            type = type.ToUpperInvariant();

            if (type == "ILS" || type == "IGS" || type == "GNV" || type == "LPV")
            {
                return P2AEnums.ApproachCategory.Precision;
            }
            else if (type == "LOC")
            {
                return P2AEnums.ApproachCategory.APV;
            }
            else if (type == "LOCBC" || type == "LDABC" || type == "NAV" || type == "ASR" || type == "GPS" || type == "PAR" || type == "NDBDME" || type == "NDB" || type == "VORDME" || type == "VOR" || type == "RNAV" || type == "SDF" || type == "RNVCNV")
            {
                return P2AEnums.ApproachCategory.NonPrecision;
            }
            else if (type == "VIS")
            {
                return P2AEnums.ApproachCategory.Visual;
            }

            // Any code not listed, for example an empty string, falls back to NonPrecision.
            return P2AEnums.ApproachCategory.NonPrecision;
        }

        internal static Approach GetApproachById(long ApproachId)
        {
            // Reads from the dynamic database only. It returns null when no approach has the given
            // id.
            using (P2ADataDB ctx = new P2ADataDB(P2ADynamicDBConnString))
            {
                var result = ctx.FINALApproaches.Where(a => a.Id == ApproachId).FirstOrDefault();
                ctx.Close();
                ctx.Dispose();
                return result;
            }
        }

        public static List<Approach> GetApproaches(long AptId, bool IsFromBaseDB)
        {
            // Uses the dynamic database unless IsFromBaseDB asks for the base one.
            string db = P2ADynamicDBConnString;
            if (IsFromBaseDB)
            {
                db = P2ABaseDBConnString;
            }
            using (P2ADataDB ctx = new P2ADataDB(db))
            {
                // All approaches stored for the airport id. The list is empty if there are none.
                var result = ctx.FINALApproaches.Where(a => a.AirportId == AptId).ToList();
                ctx.Close();
                return result;
            }
        }


    }
}
