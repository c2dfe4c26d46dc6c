/*
 * Looks up airport airspaces, airspace controllers and airways, either from the base database or
 * from the in-memory lists held by DataMgr, and cuts an airway down to the stretch of segments
 * between two fixes. LoadAirways fills the in-memory Airways list with planning-relevant base
 * airways and attaches their segments from BaseAirwaySegments. GetHiAirway, GetLoAirway and
 * GetAirway check their inputs, choose which segments to consider, and pass them to
 * GetAirwaySegments. GetAirwaySegments finds the two fixes, marks each chosen segment Forward or
 * Backward and returns the segments in travel order. The string overloads of GetHiAirway and
 * GetLoAirway query the base database directly.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;

using P2ADataLinq.DataModel;
using LinqToDB;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Data.FltPlan;
using Newtonsoft.Json;
using System.Windows;
using HtmlAgilityPack;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        /// <summary>
        /// Returns null, not an empty list, when no airport has this ICAO code. Base airports read
        /// their airspaces from the base database, while other airports are matched against the
        /// in-memory Airspaces list by airport Id.
        /// </summary>
        public static List<Airspace> GetAirportAirspaces(string Icao, bool isBaseApt)
        {
            Airport apt;
            List<Airspace> Lst = null;

            if (isBaseApt)
            {
                // If several airports share the code, the first match is used.
                apt = BaseAirports.Where(p => p.AptIcao == Icao).FirstOrDefault();
                if (apt != null)
                {
                    using (var db = new P2ADataDB(P2ABaseDBConnString))
                    {
                        Lst = db.Airspaces.Where(p => p.AirportId == apt.Id).ToList();
                        db.Close();
                        db.Dispose();
                    }
                }
            }
            else
            {
                apt = Airports.Where(p => p.AptIcao == Icao).FirstOrDefault();
                if (apt != null)
                {
                    Lst = Airspaces.Where(p => p.AirportId == apt.Id).ToList();
                }
            }

            return Lst;
        }

        /// <summary>
        /// Returns the controllers linked to one airspace through the AirspaceATCControllers join
        /// table, read from the base or the dynamic database as IsFromBaseDB selects.
        /// </summary>
        public static List<ATCController> GetAirspaceControllers(long AirspaceId, bool IsFromBaseDB)
        {
            List<ATCController> Lst;
            string ConnString;

            if (IsFromBaseDB)
            {
                ConnString = P2ABaseDBConnString;
            }
            else
            {
                ConnString = P2ADynamicDBConnString;
            }

            using (var db = new P2ADataDB(ConnString))
            {
                Lst = (from dbATCController in db.ATCControllers
                       join dbAirspaceATCController in db.AirspaceATCControllers
                       on dbATCController.Id equals dbAirspaceATCController.ATCControllerId
                       where dbAirspaceATCController.AirspaceId == AirspaceId
                       select dbATCController).ToList();
                // Only controllers from the base database are flagged for voice alerts;
                // controllers from the dynamic database keep the value read from it.
                if (IsFromBaseDB)
                    Lst.ForEach(p => p.IsUsedForVoiceAlerts = true);
                db.Close();
                db.Dispose();
                return Lst;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and replaces Airways with a new list of the base airways
        /// whose PlanningRelevant is 1. The Airway objects are the same ones held in BaseAirways,
        /// so setting Segments below also changes those entries.
        /// </summary>
        public static async Task LoadAirways()
        {
            await Task.Run(() =>
            {
                Airways = BaseAirways.Where(p => p.PlanningRelevant == 1).ToList();

                foreach (Airway w in Airways)
                {
                    // Segments keep the order they have in BaseAirwaySegments and are not sorted
                    // by SeqNum here, which matters to GetAirway because it uses this list as is.
                    w.Segments = (from s in BaseAirwaySegments
                                  where s.AirwayId == w.Id
                                  select s).ToList();
                }
            });
        }

        public static List<AirwaySegment> GetHiAirway(FltPlan.FltPlan fltPlan, NavFix FromNavFix, NavFix ToNavFix, Airway Airway)
        {
            if (FromNavFix == null || ToNavFix == null || Airway == null)
            {
                return null;
            }

            // Sorting by SeqNum before keeping only the high-level segments gives
            // GetAirwaySegments the airway order that its fix places depend on.
            List<AirwaySegment> lst = Airway.Segments.OrderBy(p => p.SeqNum).Where(p => p.Hi == 1).ToList();

            return GetAirwaySegments(FromNavFix, ToNavFix, lst);
        }

        /// <summary>
        /// Returns an empty list, never null, when either fix is not on the airway or the segment
        /// list is empty. Direction is written onto the segment objects themselves, so a segment
        /// shared with other lists keeps whichever direction was set last.
        /// </summary>
        public static List<AirwaySegment> GetAirwaySegments(NavFix FromNavFix, NavFix ToNavFix, List<AirwaySegment> segments)
        {
            List<AirwaySegment> lst = new List<AirwaySegment>();
            int FromIdx = 0;
            int ToIdx = 0;

            // Fixes are matched by FixId first. If either one is not found, both indices are
            // looked up again by FixIata, so the two ends always come from the same kind of
            // identifier.
            // The indices are fix places along the airway: fix i starts segment i, and the last
            // segment's end fix is fix segments.Count.
            List<string> fixIdents = segments.Select(p => p.FixIdent).Concat(segments.Skip(segments.Count - 1).Select(p => p.Fix2Identifier)).ToList();
            // IndexOf returns the first place a fix appears, so a fix listed twice resolves to its
            // earliest place.
            FromIdx = fixIdents.IndexOf(FromNavFix.FixId);
            ToIdx = fixIdents.IndexOf(ToNavFix.FixId);

            if (FromIdx < 0 || ToIdx < 0 || FromIdx > segments.Count || ToIdx > segments.Count)
            {
                FromIdx = fixIdents.IndexOf(FromNavFix.FixIata);
                ToIdx = fixIdents.IndexOf(ToNavFix.FixIata);
            }

            if (FromIdx < 0 || ToIdx < 0 || FromIdx > segments.Count || ToIdx > segments.Count)
            {
                return lst;
            }

            if (ToIdx > FromIdx)
            {
                if (ToIdx <= segments.Count)
                {
                    // The segments from fix FromIdx to fix ToIdx. For example, FromIdx 2 and
                    // ToIdx 5 add segments 2, 3 and 4 in airway order.
                    for (int i = FromIdx; i < ToIdx; i++)
                    {
                        segments[i].Direction = AirwaySegmentDirection.Forward;
                        lst.Add(segments[i]);
                    }
                }
            }
            else if (ToIdx == FromIdx)
            {
                // When both ends are the same fix, only the one segment starting there is
                // returned, and its existing Direction is left unchanged. At the final fix (index
                // segments.Count) nothing is added.
                if (ToIdx < segments.Count)
                {
                    lst.Add(segments[ToIdx]);
                }
            }
            else
            {
                // Against the airway order: FromIdx 5 and ToIdx 2 add segments 4, 3 and 2.
                for (int i = FromIdx - 1; i >= ToIdx; i--)
                {
                    segments[i].Direction = AirwaySegmentDirection.Backward;
                    lst.Add(segments[i]);
                }
            }

            return lst;
        }

        public static List<AirwaySegment> GetAirway(FltPlan.FltPlan fltPlan, NavFix FromNavFix, NavFix ToNavFix, Airway Airway)
        {
            if (FromNavFix == null || ToNavFix == null || Airway == null)
            {
                return null;
            }

            // Uses Airway.Segments in their stored order, with no Hi or Lo filter.
            return GetAirwaySegments(FromNavFix, ToNavFix, Airway.Segments);
        }

        public static List<AirwaySegment> GetLoAirway(FltPlan.FltPlan fltPlan, NavFix FromNavFix, NavFix ToNavFix, Airway Airway)
        {
            if (FromNavFix == null || ToNavFix == null || Airway == null)
            {
                return null;
            }

            // As in the high-level version, sorting comes first, so the kept low-level segments
            // stay in airway order.
            List<AirwaySegment> lst = Airway.Segments.OrderBy(p => p.SeqNum).Where(p => p.Lo == 1).ToList();

            return GetAirwaySegments(FromNavFix, ToNavFix, lst);
        }

        /// <summary>
        /// Loads every airway with this identifier from the base database. It then keeps, in
        /// memory, the first airway whose Segments include a segment with FixId fix1Ident and one
        /// with FixId fix2Ident, and returns null if no airway does.
        /// </summary>
        public static Airway GetHiAirway(string AirwayIdent, string fix1Ident, string fix2Ident)
        {
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                Airway airway = (from w in db.Airways where w.Identifier == AirwayIdent select w).ToList().
                    Where(p => p.Segments.Where(q => q.FixId == fix1Ident).FirstOrDefault() != null && p.Segments.Where(q => q.FixId == fix2Ident).FirstOrDefault() != null).FirstOrDefault();
                db.Close();
                db.Dispose();

                return airway;
            }
        }

        /// <summary>
        /// Uses the same selection as the overload above: match on identifier, then return the
        /// first airway whose segments contain both fix ids, or null.
        /// </summary>
        public static Airway GetLoAirway(string AirwayIdent, string fix1Ident, string fix2Ident)
        {
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                Airway airway = (from w in db.Airways where w.Identifier == AirwayIdent select w).ToList().
                    Where(p => p.Segments.Where(q => q.FixId == fix1Ident).FirstOrDefault() != null && p.Segments.Where(q => q.FixId == fix2Ident).FirstOrDefault() != null).FirstOrDefault();

                db.Close();
                db.Dispose();

                return airway;
            }
        }


    }
}
