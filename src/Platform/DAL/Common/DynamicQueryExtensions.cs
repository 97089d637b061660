using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Filters and sorts in memory by member names that come from the grid.
    /// </summary>
    public static class DynamicQueryExtensions
    {
        /// <summary>
        /// Keeps the items whose members match every value of searchBy, ignoring case: members
        /// whose search type in searchByType is SearchItem.Like contain the value, the others equal it.
        /// </summary>
        public static IEnumerable<T> WhereDynamic<T>(this IEnumerable<T> source, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            if (searchBy == null)
                return source;
            foreach (var search in searchBy.Where(x => x.Value != null && !String.IsNullOrEmpty(x.Value.Value)))
            {
                var property = Property<T>(search.Key);
                string type;
                var like = searchByType != null && searchByType.TryGetValue(search.Key, out type) && type == SearchItem.Like;
                var value = search.Value.Value;
                source = source.Where(x =>
                {
                    var text = Convert.ToString(property.GetValue(x), CultureInfo.InvariantCulture) ?? "";
                    return like ? text.IndexOf(value, StringComparison.InvariantCultureIgnoreCase) >= 0
                                : String.Equals(text, value, StringComparison.InvariantCultureIgnoreCase);
                });
            }
            return source;
        }

        /// <summary>
        /// Sorts by sortBy ("Column ASC" or "Column DESC", several separated by commas), or by
        /// defaultSortBy when sortBy is empty; with neither the order stays.
        /// </summary>
        public static IEnumerable<T> OrderDynamic<T>(this IEnumerable<T> source, string sortBy, string defaultSortBy)
        {
            var sort = String.IsNullOrWhiteSpace(sortBy) ? defaultSortBy : sortBy;
            if (String.IsNullOrWhiteSpace(sort))
                return source;
            IOrderedEnumerable<T> ordered = null;
            foreach (var part in sort.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var words = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var property = Property<T>(words[0]);
                var descending = words.Length > 1 && words[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                Func<T, object> key = x => property.GetValue(x);
                ordered = ordered == null
                    ? (descending ? source.OrderByDescending(key) : source.OrderBy(key))
                    : (descending ? ordered.ThenByDescending(key) : ordered.ThenBy(key));
            }
            return ordered;
        }

        private static PropertyInfo Property<T>(string name)
        {
            var property = typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
                throw new ArgumentException(typeof(T).Name + " has no member " + name + ".");
            return property;
        }
    }
}
