#region  Using

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Legacy.ListRegistry.Entities;
using NetTopologySuite.IO.Esri.Dbf;
using UniversalQuery.Framework;
using UniversalQuery.Validation;

#endregion

namespace Legacy.ListRegistry
{
	/// <summary>
	/// Обработчик списка в формате DBF
	/// </summary>
	internal class DbfRegistryReader : RegistryReader
	{
		#region .Ctor

		public DbfRegistryReader()
			: base(RegexHelper.DbfList.ListRegexExtractor, "087-001.dbf")
		{
		}

		#endregion

		#region Methods

		protected override void ReadItems(MemoryStream ms, MsgList list, List<RegistryLine> items)
		{
			// The code page comes from the language driver byte; a file without one is read as
			// DOS Cyrillic (cp866).
			ms.Position = 29;
			var encoding = ms.ReadByte() == 0 ? Encoding.GetEncoding(866) : null;
			ms.Position = 8;
			var headerSize = ms.ReadByte() | ms.ReadByte() << 8;
			ms.Position = 0;
			using (var reader = new DbfReader(ms, encoding)) {
				// A cut file holds fewer records than its header promises: only those are read.
				var held = (int)Math.Min(reader.RecordCount, (ms.Length - headerSize) / reader.RecordSize);
				for (var no = 1; no <= held; no++) {
					try {
						bool deleted;
						if (!reader.Read(out deleted)) {
							break;
						}

						if (!deleted) {
							items.Add(ToLine(no, reader.Fields.Select(f => new KeyValuePair<string, object>(f.Name, f.Value)), list));
						}
					} catch (Exception e) {
						LineFailed(no, e, list);
					}
				}

				if (held < reader.RecordCount) {
					throw new EndOfStreamException(string.Format("файл обрывается после записи {0} из {1}", held, reader.RecordCount));
				}
			}
		}

		#endregion
	}
}
