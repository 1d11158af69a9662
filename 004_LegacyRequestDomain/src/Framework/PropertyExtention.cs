/*
 * Helpers that turn member-access expressions into dotted property paths and read values by such
 * paths through reflection. GetPropertyPath walks a member chain from the outermost access inward
 * through GetMemberExpression and prepends each name, so x => x.A.B yields "A.B". GetPropertyValue
 * splits a dotted path and resolves one segment at a time by calling its own single-name branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Legacy.Request.Domain.Framework
{
    public static class PropertyExtention
    {
        public static string GetPropertyPath(this Expression expr)
        {
            MemberExpression memberExpr;
            var sb = new StringBuilder();
            // expr must be a member access or a lambda whose body is one; otherwise memberExpr is
            // null and the first loop pass throws.
            memberExpr = expr.GetMemberExpression();

            do
            {
                if (sb.Length > 0)
                {
                    sb.Insert(0, ".");
                }
                sb.Insert(0, memberExpr.Member.Name);
                // For x => x.A.B the loop takes B, then A, then reaches the parameter x, which is
                // not a member access, so it stops with "A.B".
                memberExpr = memberExpr.Expression.GetMemberExpression();
            } while (memberExpr != null);

            return (sb.ToString());
        }

        public static MemberExpression GetMemberExpression(this Expression expression)
        {
            if (expression is MemberExpression)
            {
                return expression as MemberExpression;
            }

            if (expression is LambdaExpression)
            {
                var lambdaExpression = expression as LambdaExpression;

                if (lambdaExpression.Body is MemberExpression)
                {
                    return lambdaExpression.Body as MemberExpression;
                }
                if (lambdaExpression.Body is UnaryExpression)
                {
                    // Handles bodies wrapped in a conversion, such as a value-type property
                    // converted to object; the cast throws if the operand is not a member access.
                    return (MemberExpression)(lambdaExpression.Body as UnaryExpression).Operand;
                }
            }

            return null;
        }

        /// <summary>
        /// Получить значение свойства объекта
        /// </summary>
        /// <param name="obj">объект</param>
        /// <param name="propertyPath">имя свойства</param>        
        /// <returns></returns>
        public static object GetPropertyValue(this object obj,string propertyPath)
        {
            object result = null;
            // A single name is read directly; if the type has no such public property, GetProperty
            // returns null and the call throws.
            if (propertyPath.IndexOf(".", StringComparison.Ordinal) < 0)
            {
                result = obj.GetType().GetProperty(propertyPath).GetValue(obj, null);
                return result;
            }
            var properties = propertyPath.Split('.').ToList();
            object nextObject = obj;
            while (properties.Count > 0)
            {
                string first = properties.First();
                // Each segment's value becomes the object searched for the next, so a null value
                // partway along the path makes the next lookup throw.
                properties.Remove(first);
                result = GetPropertyValue(nextObject, first);
                nextObject = result;
            }
            return result;
        }
    }
}
