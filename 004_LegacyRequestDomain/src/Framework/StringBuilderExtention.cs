/*
 * Builds comma-separated text in a StringBuilder from names and manually entered values. It skips
 * anything null, empty, whitespace-only or equal to a given default. The two entity overloads pass
 * the text they accept to the string overload, which trims it and adds ", " before it unless the
 * builder is still empty.
 */
using System.Text;
using Legacy.Request.Domain.Entities;
using UniversalQuery.LocalData.Entities;

namespace Legacy.Request.Domain.Framework
{
    public static class StringBuilderExtention
    {
        public static void StringAppend(this StringBuilder sb, INamed entity, string defaultName = null)
        {
            if (entity == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(entity.Name))
            {
                return;
            }
            sb.StringAppend(entity.Name, defaultName);
        }

        /// <summary>
        /// Only values flagged as manually entered are appended, prefixed by appendName.
        /// </summary>
        public static void StringAppend(this StringBuilder sb, INoneOrManually entity, string appendName = "", string defaultName = null)
        {
            if (entity == null)
            {
                return;
            }
            if (!entity.IsManually)
            {
                return;
            }
            if (string.IsNullOrEmpty(entity.StringValue))
            {
                return;
            }
            // The prefix is added before the default check, so defaultName suppresses the value
            // only if it equals the prefixed text.
            sb.StringAppend(appendName + entity.StringValue, defaultName);
        }

        public static void StringAppend(this StringBuilder sb, string entityName, string defaultName = null)
        {
            // The default is compared before trimming, so " X " with default "X" is still
            // appended, as "X".
            if (defaultName != null && defaultName.Equals(entityName))
            {
                return;
            }
            if (string.IsNullOrEmpty(entityName))
            {
                return;
            }
            entityName = entityName.Trim();
            if (string.IsNullOrEmpty(entityName))
            {
                return;
            }
            // For example, appending "A" and then "B" to an empty builder gives "A, B".
            string prefix = sb.Length == 0 ? "" : ", ";
            sb.Append(prefix + entityName);
        }
    }
}
