/*
 * Adds key lookups to the LinqToDB tables of the data model. Each Find extension method builds a
 * predicate on an entity's key columns and passes it to FirstOrDefault, which runs right away as a
 * database query and returns the first matching row, or default when nothing matches. Most
 * entities are matched on a single long Id, while two link tables are matched on a pair of ids
 * joined with AND. The methods share no state and need no call order, so each call is an
 * independent query on whatever connection backs the table.
 */
using System.CodeDom.Compiler;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using LinqToDB;
using LinqToDB.Common;
using LinqToDB.Configuration;
using LinqToDB.Data;
using LinqToDB.DataProvider;
using LinqToDB.Expressions;
using LinqToDB.Extensions;
using LinqToDB.Linq;
using LinqToDB.Mapping;
using LinqToDB.Metadata;
using LinqToDB.Reflection;

namespace P2ADataLinq.DataModel
{
    /// <summary>
    /// Holds only stateless static methods, so the compiler picks the Find overload by the element
    /// type of the ITable receiver.
    /// </summary>
    public static class TableExtensions
    {
        /// <summary>
        /// The lambda becomes an expression tree holding the Id argument, so the filter runs in the
        /// database rather than in memory; when no Airport has that Id the result is default, which
        /// callers must check before use.
        /// </summary>
        public static Airport Find(this ITable<Airport> table, long Id)
        {
            // FirstOrDefault adds no ordering, so if Id were not unique in a table the row
            // returned would be whichever one the database yields first.
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static Airspace Find(this ITable<Airspace> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        /// <summary>
        /// Matches on both ids together. For example, AirspaceId 3 with ATCControllerId 7 finds
        /// only the row holding exactly that pair, not rows that share just one of the two ids.
        /// </summary>
        public static AirspaceATCController Find(this ITable<AirspaceATCController> table, long AirspaceId, long ATCControllerId)
        {
            // Both conditions sit in one expression joined by &&, which LinqToDB translates into a
            // single WHERE clause with AND.
            return table.FirstOrDefault(t =>
                t.AirspaceId == AirspaceId &&
                t.ATCControllerId == ATCControllerId);
        }

        public static Airway Find(this ITable<Airway> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        /// <summary>
        /// Same single-Id pattern as the lookups above; a new entity keyed by a long Id can follow
        /// it with only the types changed.
        /// </summary>
        public static AirwaySegment Find(this ITable<AirwaySegment> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static ApproachTransition Find(this ITable<ApproachTransition> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static ATCController Find(this ITable<ATCController> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static BoundaryPoint Find(this ITable<BoundaryPoint> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static DME Find(this ITable<DME> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static Approach Find(this ITable<Approach> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static Fuel Find(this ITable<Fuel> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static FuelPoint Find(this ITable<FuelPoint> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static Gate Find(this ITable<Gate> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static GlideSlope Find(this ITable<GlideSlope> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static Helipad Find(this ITable<Helipad> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static ILS Find(this ITable<ILS> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static NavFix Find(this ITable<NavFix> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static NDB Find(this ITable<NDB> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static Runway Find(this ITable<Runway> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static SIDSegment Find(this ITable<SIDSegment> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static STARSegment Find(this ITable<STARSegment> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static TaxiPath Find(this ITable<TaxiPath> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        /// <summary>
        /// Parameter names mirror the plural column names TaxiPathsId and TaxiPointsId; both must
        /// match, as with the airspace-controller pair.
        /// </summary>
        public static TaxiPathTaxiPoint Find(this ITable<TaxiPathTaxiPoint> table, long TaxiPathsId, long TaxiPointsId)
        {
            return table.FirstOrDefault(t =>
                t.TaxiPathsId == TaxiPathsId &&
                t.TaxiPointsId == TaxiPointsId);
        }

        public static TaxiPoint Find(this ITable<TaxiPoint> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        public static TERPLeg Find(this ITable<TERPLeg> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }

        /// <summary>
        /// Every call executes its own query, so looking up many Ids in a loop costs one database
        /// round trip per Id.
        /// </summary>
        public static VOR Find(this ITable<VOR> table, long Id)
        {
            return table.FirstOrDefault(t =>
                t.Id == Id);
        }
    }
}
