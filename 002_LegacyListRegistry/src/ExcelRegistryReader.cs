/*
 * Reads an Excel list through ExcelDataReader into registry lines. The first row supplies the
 * column names, and each later row becomes a line through the shared ToLine. A row that throws is
 * reported by LineFailed without stopping the loop.
 */
#region  Using

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExcelDataReader;
using Legacy.ListRegistry.Entities;
using UniversalQuery.Framework;
using UniversalQuery.Validation;

#endregion

namespace Legacy.ListRegistry
{
	/// <summary>
	/// Обработчик списка в формате Excel (.xls, .xlsx): первый лист, первая строка - имена колонок
	/// </summary>
	internal class ExcelRegistryReader : RegistryReader
	{
		#region .Ctor

		public ExcelRegistryReader()
			: base(RegexHelper.XlsxList.ListRegexExtractor, "087-001.xlsx")
		{
		}

		#endregion

		#region Methods

		protected override void ReadItems(MemoryStream ms, MsgList list, List<RegistryLine> items)
		{
			using (var reader = ExcelReaderFactory.CreateReader(ms)) {
				if (!reader.Read()) {
					return;
				}

				// Header cells become the column names; an empty header cell gives an empty name,
				// which ToLine ignores.
				var columns = Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i))).ToArray();
				for (var no = 1; reader.Read(); no++) {
					try {
						var values = Enumerable.Range(0, Math.Min(columns.Length, reader.FieldCount))
						                       .Select(i => new KeyValuePair<string, object>(columns[i], reader.GetValue(i)))
						                       .ToArray();
						// Empty rows are skipped but keep their number.
						if (values.All(v => v.Value == null || string.IsNullOrWhiteSpace(v.Value.ToString()))) {
							continue;
						}

						items.Add(ToLine(no, values, list));
					} catch (Exception e) {
						LineFailed(no, e, list);
					}
				}
			}
		}

		#endregion
	}
}
