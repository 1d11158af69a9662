/*
 * Reduces a code string to its digits and renders it as three groups joined by dashes. CleanCode
 * feeds ToFormat, and both return null or whitespace input unchanged.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UniversalQuery.Framework;

namespace UniversalQuery.Entities.Validations
{
    public static class OrganizationHelper
    {
        private static readonly Regex CleanRegex = new Regex("[^\\d]", RegexOptions.Compiled);

        public static string CleanCode(string value)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            // Every non-digit is removed; for example, "123 456-789012" becomes "123456789012".
            return CleanRegex.Replace(value, string.Empty);
        }

        public static string ToFormat(string value)
        {
            string digits = CleanCode(value);

            if (String.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            // Fewer than 12 digits returns a fixed error text instead of throwing. Digits after
            // the twelfth are dropped, so "123456789012" gives "123-456-789012".
            if (digits.Length < 12)
            {
                return "Не верный формат";
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2}", digits.Substring(0, 3),
                digits.Substring(3, 3),
                digits.Substring(6, 6));
        }
    }
}
