using System;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Mapping;

namespace P2ADataLinq.Data
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Loads an association with the rows (linq2db's LoadWith). The model's other lists (a
        /// path's taxi points…) load themselves when read, so for them the query is left as it is.
        /// </summary>
        public static IQueryable<T> Include<T, TProperty>(this IQueryable<T> source, Expression<Func<T, TProperty>> path) where T : class =>
            path.Body is MemberExpression m && m.Member.IsDefined(typeof(AssociationAttribute), true)
                ? source.LoadWith(path)
                : source;
    }
}
