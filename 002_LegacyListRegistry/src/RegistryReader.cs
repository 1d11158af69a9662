/*
 * Shared base of the list readers. A subclass supplies the file-name pattern, the sample name and
 * ReadItems, and ParseItems wraps that call so an exception ends reading with a file-level
 * message. Each row's cells go through ToLine, which matches column names to RegistryLine's
 * writable properties in any letter case. ToLine converts each value with ToText or ToDate, then
 * lets the line verify itself into the shared MsgList.
 */
#region  Using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Legacy.ListRegistry.Entities;
using UniversalQuery.Validation;

#endregion

namespace Legacy.ListRegistry
{
	/// <summary>
	/// Общая часть обработчиков: проверка имени файла и заполнение строк реестра по именам колонок
	/// </summary>
	internal abstract class RegistryReader : IListRegistryReader
	{
		#region Fields

		protected static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Built once for the type from RegistryLine's settable properties; because the comparer
		/// ignores case, a header in any letter case finds the property of that name.
		/// </summary>
		private static readonly Dictionary<string, PropertyInfo> Columns =
			typeof(RegistryLine).GetProperties().Where(p => p.CanWrite).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);

		private readonly Regex _fileNameRegex;

		private readonly string _fileNameSample;

		#endregion

		#region Const

		private const string IsNotReadLine = "В строке: {0} не удалось прочитать запись: {1}";
		private const string IsNotReadFile = "Не удалось прочитать записи из файла списка: {0}";

		#endregion

		#region .Ctor

		protected RegistryReader(Regex fileNameRegex, string fileNameSample)
		{
			_fileNameRegex = fileNameRegex;
			_fileNameSample = fileNameSample;
		}

		#endregion

		#region Methods

		public bool IsSupportedFileName(string fileName)
		{
			return _fileNameRegex.IsMatch(fileName);
		}

		/// <summary>
		/// The pattern must define the named groups re and ra. A match gives both as integers, and
		/// a non-match returns the default value, whose Success is false.
		/// </summary>
		public ListRegistry.FilenameParams GetFilenameParams(string fileName)
		{
			var match = _fileNameRegex.Match(fileName);
			if (!match.Success) {
				return default(ListRegistry.FilenameParams);
			}

			return new ListRegistry.FilenameParams {
				RE = int.Parse(match.Groups["re"].Value),
				RA = int.Parse(match.Groups["ra"].Value),
				Success = true
			};
		}

		public string GetFileNameSample()
		{
			return _fileNameSample;
		}

		/// <summary>
		/// Every row read is returned; an unreadable file ends the reading with a message.
		/// </summary>
		public IEnumerable<RegistryLine> ParseItems(MemoryStream ms, MsgList list)
		{
			var items = new List<RegistryLine>();
			try {
				// Rows added before an exception survive, because the list is returned as it
				// stood; a cut DBF therefore gives its readable rows plus the file message.
				ReadItems(ms, list, items);
			} catch (Exception e) {
				Log.Error(e, "Failed to read list file");
				list.Add(SectionEnum.File, string.Format(IsNotReadFile, e.Message));
			}

			return items;
		}

		protected abstract void ReadItems(MemoryStream ms, MsgList list, List<RegistryLine> items);

		/// <summary>
		/// Заполняет строку реестра из значений колонок и проверяет ее
		/// </summary>
		protected static RegistryLine ToLine(int no, IEnumerable<KeyValuePair<string, object>> values, MsgList list)
		{
			var line = new RegistryLine();
			foreach (var value in values) {
				PropertyInfo property;
				// Unknown columns are ignored; a missing column stays empty and Verify reports it.
				if (value.Key != null && Columns.TryGetValue(value.Key.Trim(), out property)) {
					// DateTime properties go through ToDate and all others through ToText with the
					// property's own name, so the header's letter case does not affect the SNILS
					// check.
					property.SetValue(line, property.PropertyType == typeof(DateTime) ? ToDate(value.Value) : ToText(property.Name, value.Value));
				}
			}

			// Verify gets the row number so its messages point at the source row.
			line.Verify(no, list);
			return line;
		}

		protected static void LineFailed(int no, Exception e, MsgList list)
		{
			Log.Error(e, "Failed to read line {0}", no);
			list.Add(SectionEnum.DBF_Failed2Line, string.Format(IsNotReadLine, no, e.Message));
		}

		private static string ToText(string name, object value)
		{
			string text;
			if (value == null || value is DBNull) {
				return null;
			}

			if (value is DateTime) {
				text = ((DateTime)value).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
			} else if (value is string || value is bool) {
				text = value.ToString();
			} else {
				// Numbers: an integral value without decimals (101000, not 101000.00).
				var number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
				// The number is formatted in the invariant culture, so the decimal mark is a dot.
				// For example, 101000.00 equals its truncation and prints "101000", while 12.5
				// prints "12.5".
				text = number == decimal.Truncate(number) ? number.ToString("0", CultureInfo.InvariantCulture) : number.ToString(CultureInfo.InvariantCulture);
				// A numeric SNILS loses its leading zeros.
				if (name == "SNILS") {
					// For example, a value read as 1234567890 becomes "01234567890". PadLeft never
					// shortens, so longer text is left as it is.
					text = text.PadLeft(11, '0');
				}
			}

			text = text.Trim();
			// Whitespace-only text counts as no value.
			return text.Length == 0 ? null : text;
		}

		private static DateTime ToDate(object value)
		{
			DateTime date;
			if (value is DateTime) {
				return (DateTime)value;
			}

			if (value is double) {
				// A double is taken as an OLE Automation date, the serial day number a spreadsheet
				// stores.
				return DateTime.FromOADate((double)value);
			}

			// Anything else unreadable counts as missing (DateTime.MinValue), which Verify reports.
			var text = value as string;
			// Only the exact day.month.four-digit-year pattern with two-digit day and month is
			// accepted; surrounding spaces are trimmed first.
			if (text != null && DateTime.TryParseExact(text.Trim(), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) {
				return date;
			}

			return DateTime.MinValue;
		}

		#endregion
	}
}
