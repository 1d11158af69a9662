using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UniversalQuery.Framework
{
    public static class RegexHelper
    {
        /// <summary>
        /// Everything but digits, e.g. to clean a code typed with separators.
        /// </summary>
        public static readonly Regex ReplaceNotNumbers = new Regex(@"[^\d]");

        /// <summary>
        /// Characters that XML 1.0 forbids: control characters but tab, CR and LF, U+FFFE, U+FFFF
        /// and lone surrogates.
        /// </summary>
        private static readonly Regex InvalidXmlSymbols = new Regex(@"[\x00-\x08\x0B\x0C\x0E-\x1F\uFFFE\uFFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]");

        /// <summary>
        /// Removes the characters that XML cannot hold, so the text can be serialized.
        /// </summary>
        public static string ReplaceHexadecimalSymbols(string text)
        {
            return text == null ? null : InvalidXmlSymbols.Replace(text, string.Empty);
        }

        /// <summary>
        /// Имя заявления: PFR-Pen-Dat-dd_MM_yyyy-ORG-ddd-ddd-dddddd-Reg-ddd-Rai-ddd-Snils-ddd-ddd-ddd-dd (78 символов)
        /// </summary>
        public static class Claim
        {
            private const string Snils = @"\d{3}-\d{3}-\d{3}-\d{2}";
            private const string SnilsOrEmpty = @"(?:\d{3}-\d{3}-\d{3}-\d{2}|xxx-xxx-xxx-xx)";
            private const string Name = @"PFR-Pen-Dat-\d{2}_\d{2}_\d{4}-ORG-(?:\d{3}-\d{3}-\d{6}|xxx-xxx-xxxxxx)-Reg-(?:\d{3}|xxx)-Rai-(?:\d{3}|xxx)-Snils-";

            /// <summary>
            /// A package key "&lt;SNILS&gt;\&lt;name&gt;.xml": the match starts at the folder.
            /// </summary>
            public static readonly Regex ClaimRegexExtractor = new Regex(SnilsOrEmpty + @"\\" + Name + SnilsOrEmpty + @"\.xml$", RegexOptions.IgnoreCase);

            public static readonly Regex ClaimRegexZIP = new Regex("^" + Name + SnilsOrEmpty + @"\.zip$", RegexOptions.IgnoreCase);

            /// <summary>
            /// A claim of a person with SNILS (characters 64 to 77 of the name).
            /// </summary>
            public static readonly Regex ClaimRegex = new Regex("^" + Name + Snils + @"\.xml$", RegexOptions.IgnoreCase);

            /// <summary>
            /// A claim with or without SNILS; group "snils" is the package folder.
            /// </summary>
            public static readonly Regex ClaimRegexWithout = new Regex("^" + Name + "(?<snils>" + SnilsOrEmpty + @")\.xml$", RegexOptions.IgnoreCase);

            public static readonly string ClaimXmlFileNameSample = "PFR-Pen-Dat-18_01_2016-ORG-087-001-000001-Reg-087-Rai-001-Snils-112-233-445-95.xml";

            /// <summary>
            /// The request file among the package keys, without folder and ".xml"; null if none.
            /// withOutSnils also takes a claim of a person without SNILS.
            /// </summary>
            public static string GetRequestModelFileName(IEnumerable<string> fileNames, bool withOutSnils = false)
            {
                var regex = withOutSnils ? ClaimRegexWithout : ClaimRegex;
                return fileNames.Select(n => n.Split('\\', '/').Last())
                                .Where(n => regex.IsMatch(n))
                                .Select(Path.GetFileNameWithoutExtension)
                                .FirstOrDefault();
            }
        }

        /// <summary>
        /// Список в формате DBF: ККК-РРР*.dbf (код региона и района территориального органа)
        /// </summary>
        public static class DbfList
        {
            public static readonly Regex ListRegexExtractor = new Regex(@"^(?<re>\d{3})-?(?<ra>\d{3})(\D.*)?\.DBF$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Список в формате Excel: ККК-РРР*.xlsx или .xls
        /// </summary>
        public static class XlsxList
        {
            public static readonly Regex ListRegexExtractor = new Regex(@"^(?<re>\d{3})-?(?<ra>\d{3})(\D.*)?\.XLSX?$", RegexOptions.IgnoreCase);
        }
    }
}
