/*
 * Formats and checks SNILS numbers given as text. CleanSnils strips non-digits first, so ToFormat
 * and TryValid treat input with dashes or spaces the same as bare digits. TryValid keeps "could
 * the check run" apart from "did the checksum pass". IsMatch only defers to a pattern stored in
 * RegexPattern.
 */
using System;
using System.Text.RegularExpressions;
using UniversalQuery.Framework;

namespace UniversalQuery.Entities.Validations
{
    public static class SnilsHelper
    {
        /// <summary>
        /// This mask uses the all-dash layout that ToFormat produces when withSep is true.
        /// </summary>
        public const string SnilsEmpty = "xxx-xxx-xxx-xx";

        private static readonly Regex CleanRegex = new Regex("[^\\d]", RegexOptions.Compiled);

        public static string CleanSnils(string value)
        {
            // Null or whitespace comes back unchanged, so a null input stays null rather than
            // becoming empty.
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            return CleanRegex.Replace(value, string.Empty);
        }

        public static string ToFormat(string value, bool withSep = false)
        {
            string digits = CleanSnils(value);

            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            // Fewer than 11 digits returns a fixed error text instead of an exception. Digits past
            // the eleventh are ignored.
            if (digits.Length < 11)
            {
                return "Не верный формат";
            }

            // With withSep false, a space goes before the last two digits: "11223344595" gives
            // "112-233-445 95". With withSep true it gives "112-233-445-95".
            var sep = !withSep ? " " : "-";

            return string.Format("{0}-{1}-{2}{3}{4}", digits.Substring(0, 3),
                digits.Substring(3, 3),
                digits.Substring(6, 3),
                sep,
                digits.Substring(9, 2));
        }

        public static bool IsMatch(string value)
        {
            var result = false;

            try
            {
                // A null value raises ArgumentNullException, which derives from ArgumentException,
                // so it is caught and the method returns false.
                result = Regex.IsMatch(value, RegexPattern.SnilsNumbersPattern);
            }
            catch (ArgumentException)
            {
            }

            return result;
        }

        /// <summary>
        /// The return value says whether the check ran; failed says whether the checksum rejected
        /// the number. A result of true with failed true means a well-formed but wrong number.
        /// </summary>
        public static bool TryValid(string value, out bool failed)
        {
            // Rejection is the starting state, so any branch that does not explicitly accept
            // leaves failed true, and so does the exception path.
            failed = true;
            try
            {
                // After cleaning, a null value or one with fewer than 11 digits makes the indexing
                // below throw, which ends in the catch.
                value = CleanSnils(value);

                // The first nine digits get weights 9 down to 1; for "11223344595" the sum is
                // 9+8+14+12+15+12+12+8+5 = 95.
                var snilsSum = ToInt(value[0]) * 9 + ToInt(value[1]) * 8 + ToInt(value[2]) * 7 +
                                  ToInt(value[3]) * 6 + ToInt(value[4]) * 5 + ToInt(value[5]) * 4 +
                                  ToInt(value[6]) * 3 + ToInt(value[7]) * 2 + ToInt(value[8]);
                // The last two digits form the check number, 95 in the example, which matches the
                // sum, so it passes the first branch.
                var checkSum = ToInt(value[9]) * 10 + ToInt(value[10]);

                // Если и результат сложения и контрольная сумма меньше 100 - сравнить
                if (snilsSum < 100 && snilsSum == checkSum)
                {
                    failed = false;
                }
                else
                {
                    // Если результат - 100 или 101, а контрольное число - 00, то проверку считать пройденной
                    if (snilsSum == 100 || snilsSum == 101)
                    {
                        if (checkSum == 0)
                        {
                            failed = false;
                        }
                    }

                    // Если результат больше 101
                    if (snilsSum > 101)
                    {
                        // Разделить результат на 101, остаток сравниваем с контрольной суммой. Они равны, знчит нет ошибки в страховом номере
                        if (snilsSum % 101 == checkSum || snilsSum % 101 == 100 && checkSum == 0)
                        {
                            // For example, the first nine digits 987654321 sum to 285, and 285 %
                            // 101 = 83, so a check number of 83 passes. A remainder of 100 passes
                            // only when the check number is 00.
                            failed = false;
                        }
                    }
                }

                // This is reached whenever the computation completes, whether or not failed was
                // cleared.
                return true;
            }
            catch (Exception e)
            {
                // GetLog may return null, and the ?. operator then skips logging. The value logged
                // is the cleaned string.
                QueryEnvironment.GetLog()?.Error(e, string.Format("Failed to try valid SNILS: {0}", value));
                // false here means the check could not run; failed is still true.
                return false;
            }
        }

        private static int ToInt(char c)
        {
            // Subtracting '0' maps the characters '0' through '9' to 0 through 9.
            return c - '0';
        }
    }
}
