/*
 * Loads a registry file into a ListRegistryModel and collects errors and warnings in a MsgList.
 * Callers use the shared Instance and call TryLoad, which picks a reader by the file's lower-case
 * extension and either reports an unknown format or hands over to Load. Load checks the
 * upper-cased file name with that reader and checks the region and district codes parsed from the
 * name against the local CLDI data source. It then reads the whole file into memory and lets the
 * reader parse its lines. Most checks add a message and go on, but a missing reader or a failed
 * file read returns at once.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using Legacy.ListRegistry.Entities;
using NLog;
using UniversalQuery.Validation;

#endregion

namespace Legacy.ListRegistry
{
	public class ListRegistryLoader
	{
		#region Fields

		private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
		private static readonly object m_lock = new object();
		private static ListRegistryLoader m_instance;

		private readonly Logger _log;

		/// <summary>
		/// Reader chosen by TryLoad. Load takes its file-name rules and sample name from it, so
		/// TryLoad has to set it before Load runs.
		/// </summary>
		private IListRegistryReader _registry;

		/// <summary>
		/// Messages of the current Load. Each Load call replaces it with a new list, and that list
		/// is what Load returns.
		/// </summary>
		private MsgList _list;

		#endregion

		#region Const

		private const string FileHasInvalidFormat = "Файл имеет не верный формат или поврежден";

		private const string IsNotSupportedFileName =
			"Файл имеет не допустимое название. Выберите другой или переименуйте файл. Корректное название может быть: '{0}'";

		private const string IsNotReadFileName = "Не удается прочитать файл: {0}";
		private const string IsNotFoundReRa = "Использован не допустимый код территориального органа пенсионного фонда: (Регион: {0}, Район: {1})";

		#endregion

		#region Properties

		/// <summary>
		/// Created on first read under m_lock. The second null check inside the lock keeps two
		/// threads from each building an instance.
		/// </summary>
		public static ListRegistryLoader Instance
		{
			get {
				if (m_instance == null) {
					lock (m_lock) {
						if (m_instance == null) {
							m_instance = new ListRegistryLoader();
						}
					}
				}

				return m_instance;
			}
		}

		#endregion

		#region .Ctor

		private ListRegistryLoader()
		{
			_log = Log;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Проверяет соответствие формата файла
		/// </summary>
		/// <param name="fileName">Имя файла</param>
		/// <param name="model">Модель запроса</param>
		/// <returns>Список ошибок и предупреждений</returns>
		public MsgList TryLoad(string fileName, out ListRegistryModel model)
		{
			var returnedValue = new MsgList();

			string ext = Path.GetExtension(fileName).ToLowerInvariant();

			_registry = ListRegistry.Get(ext);

			//Если директория обработчика не найдена, тогда ошибка
			if (_registry == null) {
				_log.Error("Not the type of file being processed: " + ext);
				returnedValue.Add(SectionEnum.File, FileHasInvalidFormat);

				model = new ListRegistryModel(); //Возвращаем пустую структуру
				return returnedValue;
			}

			//Иначе, делигируем обработки реестра на соответствующий обработчик
			return Load(fileName, out model);
		}

		/// <summary>
		/// Загружает файл и проверяем его на соответствие формату
		/// </summary>
		/// <param name="fileName">Имя файла</param>
		/// <param name="model">Модель запроса</param>
		/// <returns>Список ошибок и предупреждений</returns>
		private MsgList Load(string fileName, out ListRegistryModel model)
		{
			_list = new MsgList();
			model = new ListRegistryModel();

			string extension = Path.GetExtension(fileName).ToLowerInvariant();
			// The name is upper-cased before the reader checks and parses it, so the reader's
			// rules only ever see upper-case text.
			string filename = Path.GetFileName(fileName).ToUpperInvariant();

			//Если директория обработчика не найдена, тогда ошибка
			IListRegistryReader handler = ListRegistry.Get(extension);
			if (handler == null) {
				string sample = _registry.GetFileNameSample();
				_list.Add(SectionEnum.File, string.Format(IsNotSupportedFileName, sample));
				return _list;
			}

			#region File Name check

			// Set once a file-name error is added, so the next check does not add the same message
			// twice.
			bool hasNameError = false;

			if (!_registry.IsSupportedFileName(filename)) {
				_log.Error("Failed to get list request model file name on path" );
				string sample = _registry.GetFileNameSample();
				_list.Add(SectionEnum.File, string.Format(IsNotSupportedFileName, sample));
				hasNameError = true;
			}

			// Parsed even after a name error, and its RE and RA values still feed the region and
			// district lookup below.
			ListRegistry.FilenameParams filenameParams = _registry.GetFilenameParams(filename);
			if (!hasNameError && !filenameParams.Success) {
				string sample = _registry.GetFileNameSample();
				_list.Add(SectionEnum.File, string.Format(IsNotSupportedFileName, sample));
			}

			#region Validate region, district

			using (var registry = new UniversalQuery.LocalData.LocalDataSourceRegistry(_log)) {
				var db = registry.Get<UniversalQuery.LocalData.ILocalCLDIDataSource>();

				string reraCode = UniversalQuery.LocalData.Entities.CLDI.ReRaItem.GetCode(filenameParams.RE, filenameParams.RA);
				// If the CLDI source has no code built from the name's RE and RA, the error goes
				// into its own section and the message shows both numbers.
				if (!db.Exists(reraCode)) {
					_list.Add(SectionEnum.DBF_NOT_FOUND_ReRa, string.Format(IsNotFoundReRa, filenameParams.RE, filenameParams.RA));
				}
			}

			#endregion

			#endregion

			#region File content check

			using (var ms = new MemoryStream()) {
				IEnumerable<RegistryLine> items;
				try {
					using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
						// The whole file is copied into a buffer of its length and then into the
						// memory stream. A read error adds a message and returns with an empty
						// model.
						var buffer = new byte[file.Length];
						file.Read(buffer, 0, (int)file.Length);
						ms.Write(buffer, 0, (int)file.Length);
					}
				} catch (Exception e) {
					_log.Error(e, "Failed to read from file: {0}", fileName);
					_list.Add(SectionEnum.File, string.Format(IsNotReadFileName, fileName));
					return _list;
				}

				// Rewinds after the write so that the reader parses from the first byte and not
				// from the end.
				ms.Position = 0;

				// The reader gets the same message list, so its line errors are returned together
				// with the file-name and code messages.
				items = handler.ParseItems(ms, _list);

				model.Items.AddRange(items);
			}

			#endregion

			return _list;
		}

		#endregion
	}
}
