#region  Using

using System.Text;

#endregion

namespace Legacy.ListRegistry
{
	/// <summary>
	/// Обработчики файлов списков по расширению
	/// </summary>
	public static class ListRegistry
	{
		#region .Ctor

		/// <summary>
		/// DBF lists in cp866/cp1251 and Excel files need the code-page encodings; every read
		/// passes Get first.
		/// </summary>
		static ListRegistry()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		#endregion

		#region Nested

		/// <summary>
		/// Переменные из названия файла: код региона и района территориального органа
		/// </summary>
		public struct FilenameParams
		{
			public int RE;

			public int RA;

			/// <summary>
			/// False (the default) when the name could not be parsed.
			/// </summary>
			public bool Success;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Возвращает обработчик файла по расширению (в нижнем регистре) или null
		/// </summary>
		public static IListRegistryReader Get(string ext)
		{
			switch (ext) {
				case ".dbf":
					return new DbfRegistryReader();
				case ".xls":
				case ".xlsx":
					return new ExcelRegistryReader();
				default:
					return null;
			}
		}

		#endregion
	}
}
