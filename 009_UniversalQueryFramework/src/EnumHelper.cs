using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// Enumeration extensions and helpers.
    /// In general we can't write a common extension that works for any type on operators (+-*/)
    /// So we use constraints as close as possible to primitive numbers (struct constraint can't be more restrictive).
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Get Description attribute.
        /// </summary>
        /// <typeparam name="T">Type of enum.</typeparam>
        /// <param name="e">A member of the enum.</param>
        /// <returns>Description.</returns>
        public static string Description<T>(this T e) where T : struct
        {
            // Cache<T> is filled once per T on first use. Members without a DisplayAttribute are
            // not in it, so they get the fallback text here instead of an exception.
            var des = Cache<T>.descriptions;
            if (des.ContainsKey(e)) return des[e];
            else return string.Format("Unknow value = '{1}' for type: '{0}'", typeof(T), e);
        }

        /// <summary>
        /// Get Name attribute.
        /// </summary>
        /// <typeparam name="T">Type of enum.</typeparam>
        /// <param name="e">A member of the enum.</param>
        /// <returns>Name.</returns>
        public static string Name<T>(this T e) where T : struct
        {
            var names = Cache<T>.names;
            if (names.ContainsKey(e)) return names[e];
            else return string.Format("Unknow value = '{1}' for type: '{0}'", typeof(T), e);
        }

        /// <summary>
        /// Get all description attributes as a array.
        /// </summary>
        /// <typeparam name="T">Type of enum.</typeparam>
        /// <returns>Array of description.</returns>
        public static string[] Descriptions<T>()
            where T : struct
        {
            // Holds only members carrying a DisplayAttribute. A struct that is not an enum yields
            // an empty array.
            return Cache<T>.descriptions.Values.ToArray();
        }

        /// <summary>
        /// Get all name attributes as a array.
        /// </summary>
        /// <typeparam name="T">Type of enum.</typeparam>
        /// <returns>Array of name.</returns>
        public static string[] Names<T>()
            where T : struct
        {
            return Cache<T>.names.Values.ToArray();
        }

        /// <summary>
        /// Get Enum by the description attribute (invert of Description).
        /// </summary>
        /// <typeparam name="T">Type of enum.</typeparam>
        /// <param name="description">Description attribute of enum value.</param>
        /// <returns>Enum member.</returns>
        public static T EnumByDescription<T>(this string description)
            where T : struct
        {
            // SingleOrDefault throws InvalidOperationException when two members share the same
            // description.
            var kvp = Cache<T>.descriptions.SingleOrDefault(p => string.Equals(p.Value, description));
            // The whole pair is compared, not just the key. A matched member whose value is
            // default(T) still counts as found, because its text is non-null.
            if (!kvp.Equals(default(KeyValuePair<T, string>))) return kvp.Key;
            else throw new ArgumentOutOfRangeException(string.Format("Unknow description = '{1}' for type: '{0}'", typeof(T), description));
        }

        /// <summary>
        /// Get Enum by the Name attribute (invert of Name).
        /// </summary>
        /// <typeparam name="T">Type of enum.</typeparam>
        /// <param name="name">Name attribute of enum value.</param>
        /// <returns>Enum member.</returns>
        public static T EnumByName<T>(this string name)
            where T : struct
        {
            // SingleOrDefault throws InvalidOperationException when two members share the same
            // name.
            var kvp = Cache<T>.names.SingleOrDefault(p => string.Equals(p.Value, name));
            if (!kvp.Equals(default(KeyValuePair<T, string>))) return kvp.Key;
            else throw new ArgumentOutOfRangeException(string.Format("Unknow description = '{1}' for type: '{0}'", typeof(T), name));
        }

        #region Cache

        /// <summary>
        /// A static class for descriptions and names.
        /// </summary>
        /// <typeparam name="T">A enum type.</typeparam>
        static class Cache<T>
        {
            /// <summary>
            /// One pair of dictionaries exists per closed type T. The CLR runs the static
            /// constructor once per T, before first access.
            /// </summary>
            public static readonly Dictionary<T, string> descriptions;
            public static readonly Dictionary<T, string> names;

            /// <summary>
            /// Construct descriptions and names.
            /// </summary>
            static Cache()
            {
                descriptions = new Dictionary<T, string>();
                names = new Dictionary<T, string>();
                // Enum members are public static fields. A struct with no such fields, or none
                // with a DisplayAttribute, leaves both dictionaries empty.
                foreach (var fi in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var attrs = fi.GetCustomAttributes(typeof(DisplayAttribute), true);
                    if (attrs.Length >= 1)
                    {
                        var attr = (DisplayAttribute)attrs[0];
                        var key = (T)fi.GetValue(null);
                        // Add throws if two attributed fields share a value. That surfaces as a
                        // TypeInitializationException, and every later use of Cache<T> for that T
                        // fails too.
                        descriptions.Add(key, attr.Description);
                        names.Add(key, attr.Name);
                    }
                }
            }
        }

        #endregion
    }
}
