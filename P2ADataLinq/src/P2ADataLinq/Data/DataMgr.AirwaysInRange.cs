/*
 * Looks up airways and airway segments from the navigation database, by distance from a position,
 * by airway identifier with optional fix names, or by the nav fixes their segments touch. Most
 * methods open their own P2ADataDB context in a using block and return materialized lists or a
 * single airway, so results no longer depend on the context staying open. Geometric range tests
 * use Geo.IsSegmentInRange and run in memory on loaded segments, while plain column filters can
 * run in the query. The Wpt overloads first resolve waypoints to NavFix rows through GetNavFix and
 * then reuse the fix-based queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.DataModel;
using LinqToDB;


namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        // >------------------------------------------------------------------------
        // GetLoAirwaysInRange
        public static List<Airway> GetLoAirwaysInRange(GeoPoint Pos, int range)
        {
            // Segment types 1 and 3 pass this filter; type 3 also passes the filter in
            // GetHiAirwaysInRange, so such an airway can appear in both results.
            using (P2ADataDB DLDB = new P2ADataDB())
            {
                // The type filter sits before ToList and is part of the database query; the range
                // test comes after it and runs in memory on each loaded segment. Distinct
                // collapses airways that match through more than one segment.
                return (from awyseg in DLDB.AirwaySegments.Where(x => x.type == 1 || x.type == 3).ToList()
                        where Geo.IsSegmentInRange(awyseg, Pos, range)
                        select awyseg.Airway).Distinct().ToList();
            }
        }

        // >------------------------------------------------------------------------
        // GetHiAirwaysInRange
        public static List<Airway> GetHiAirwaysInRange(GeoPoint Pos, int range)
        {
            using (P2ADataDB DLDB = new P2ADataDB())
            {
                // ToList comes before the type filter, so every segment is loaded and both the
                // type and range tests run in memory.
                return (from awyseg in DLDB.AirwaySegments.ToList().Where(x => x.type == 4 || x.type == 3).ToList().Where(x => Geo.IsSegmentInRange(x, Pos, range))
                        select awyseg.Airway).Distinct().ToList();
            }
        }


        // >------------------------------------------------------------------------
        // GetAirway
        public static Airway GetAirway(string AwryIdent)
        {
            using (P2ADataDB DLDB = new P2ADataDB())
            {

                {
                    // Returns the first airway with this identifier, or null if none matches.
                    return (from awy in DLDB.Airways
                            where awy.Identifier == AwryIdent
                            select awy).FirstOrDefault();
                }
            }
        }

        // >------------------------------------------------------------------------
        // GetAirway
        public static Airway GetAirway(string AwryIdent, string fix1Ident)
        {

            using (P2ADataDB DLDB = new P2ADataDB())
            {
                Airway likelyAwy = null;

                // All airways sharing the identifier are fetched first, because the same
                // identifier can belong to several airways.
                var possibleAwys = (from awy in DLDB.Airways
                                    where awy.Identifier == AwryIdent
                                    select awy).ToList();

                // With no candidates the method returns null without checking Fix1.
                if (possibleAwys.Count > 0)
                {
                    // Only the airway's Fix1 is compared, so a fix that lies elsewhere on the
                    // airway gives null.
                    likelyAwy = (from awy in possibleAwys
                                 where awy.Fix1.Identifier == fix1Ident
                                 select awy).FirstOrDefault();
                }

                return likelyAwy;
            }
        }

        // >------------------------------------------------------------------------
        // GetAirway
        public static Airway GetAirway(string AwryIdent, string fix1Ident, string fix2Ident)
        {

            using (P2ADataDB DLDB = new P2ADataDB())
            {
                // The identifier filter runs in SQL; the fix comparison runs on the materialized
                // list: the airway whose segments reach both fixes (a route may join or leave it
                // between its end fixes).
                return (from awy in DLDB.Airways.Where(x => x.Identifier == AwryIdent).ToList()
                        where awy.Segments.Any(s => s.Fix1Identifier == fix1Ident || s.Fix2Identifier == fix1Ident)
                           && awy.Segments.Any(s => s.Fix1Identifier == fix2Ident || s.Fix2Identifier == fix2Ident)
                        select awy).FirstOrDefault();

            }


        }


        // >------------------------------------------------------------------------
        // GetAirwaysWithFixes
        public static List<Airway> GetAirwaysWithFixes(NavFix startFix, NavFix endFix)
        {

            using (P2ADataDB DLDB = new P2ADataDB())
            {
                // Airways with a segment touching startFix at either end, matched by fix Id rather
                // than identifier.
                List<Airway> aList1 = (from awyseg in DLDB.AirwaySegments
                                       where (awyseg.NavFix1Id == startFix.Id) || (awyseg.NavFix2Id == startFix.Id)
                                       select awyseg.Airway).Distinct().ToList();

                List<Airway> aList2 = (from awyseg in DLDB.AirwaySegments
                                       where (awyseg.NavFix1Id == endFix.Id) || (awyseg.NavFix2Id == endFix.Id)
                                       select awyseg.Airway).Distinct().ToList();

                // Joining on Id keeps only airways present in both lists, i.e. airways that reach
                // both fixes.
                return (from awy1 in aList1
                        join awy2 in aList2 on awy1.Id equals awy2.Id
                        select awy1).ToList();
            }
        }


        // >------------------------------------------------------------------------
        // GetAirways
        public static List<Airway> GetAirways(NavFix startFix, NavFix destFix, P2AEnums.AirwayType AwyType)
        {
            // The type filter runs in memory on the list that GetAirwaysWithFixes returns.
            return (from awy in GetAirwaysWithFixes(startFix, destFix)
                    where awy.Type == AwyType
                    select awy).ToList();
        }


        // >------------------------------------------------------------------------
        // GetAirways
        public static List<Airway> GetAirways(Wpt startWpt, Wpt destwpt, P2AEnums.AirwayType AwyType)
        {
            List<Airway> aList = new List<Airway>();

            // Each waypoint is resolved to a nav fix by both identifier and position; if either
            // fails, the empty list below is returned rather than null.
            NavFix startFix = GetNavFix(startWpt.Identifier, startWpt.Position);
            NavFix destFix = GetNavFix(destwpt.Identifier, destwpt.Position);

            if ((startFix != null) && (destFix != null))
                aList = GetAirways(startFix, destFix, AwyType);

            return aList;
        }



        // >------------------------------------------------------------------------
        // GetAirways
        public static List<Airway> GetAirways(Wpt startWpt, P2AEnums.AirwayType AwyType = P2AEnums.AirwayType.None)
        {
            // Callers always get a list, empty when startWpt is null or its fix cannot be found.
            List<Airway> aList = new List<Airway>();

            if (startWpt == null)
                return aList;

            NavFix startFix = GetNavFix(startWpt.Identifier, startWpt.Position);

            if (startFix != null)
            {
                // AirwayType.None means no type filter; otherwise the enum value is cast to long
                // and compared with the segment's type column.
                if (AwyType == P2AEnums.AirwayType.None)
                    aList = (from awyseg in AirwaySegments.Where(x => x.NavFix1Id == startFix.Id || x.NavFix2Id == startFix.Id)
                             select awyseg.Airway).Distinct().ToList();
                else
                    aList = (from awyseg in AirwaySegments.Where(x => (x.NavFix1Id == startFix.Id || x.NavFix2Id == startFix.Id) && x.type == (long)AwyType)
                             select awyseg.Airway).Distinct().ToList();
            }

            return aList;
        }

        // >------------------------------------------------------------------------
        // GetAirwaySegmentsInRange
        public static List<AirwaySegment> GetAirwaySegmentsInRange(GeoPoint Pos, int RangeNM)
        {
            using (P2ADataDB DLDB = new P2ADataDB())
            {

                // Every segment is loaded before Geo.IsSegmentInRange tests it, and the segments
                // themselves are returned rather than their airways, so one airway can contribute
                // several entries.
                return (from awy in DLDB.AirwaySegments.ToList()
                        where Geo.IsSegmentInRange(awy, Pos, RangeNM)
                        select awy).ToList();
            }
        }
    }
}
