using System;
using System.Linq.Expressions;

namespace IS.DaldeNia.Platform.Common
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// Name of the member the expression reads, e.g. "VIN" for x => x.VIN.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> expression)
        {
            return GetPropertyName<T, object>(expression);
        }

        public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> expression)
        {
            var body = expression.Body is UnaryExpression ? ((UnaryExpression)expression.Body).Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
