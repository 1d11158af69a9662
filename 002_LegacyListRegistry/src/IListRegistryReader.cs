#region  Using

using System.Collections.Generic;
using System.IO;
using Legacy.ListRegistry.Entities;
using UniversalQuery.Validation;

#endregion

namespace Legacy.ListRegistry
{
	/// <summary>
	/// Интерфейс определяет загрузчик записей реестра
	/// </summary>
	public interface IListRegistryReader
	{
		/// <summary>
		/// Проверяет имя файла на корректность
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		bool IsSupportedFileName(string fileName);

		/// <summary>
		/// Возвращает переменные из названия файла реестра
		/// </summary>
		/// <param name="fileName">Имя файла</param>
		/// <returns></returns>
		ListRegistry.FilenameParams GetFilenameParams(string fileName);

		/// <summary>
		/// Возвращает пример правильного имени файла
		/// </summary>
		/// <returns></returns>
		string GetFileNameSample();

		/// <summary>
		/// Закрузка записей реестра в модель
		/// </summary>
		/// <param name="ms">Поток данных</param>
		/// <param name="list">Информационные сообщения</param>
		/// <returns></returns>
		IEnumerable<RegistryLine> ParseItems (MemoryStream ms, MsgList list);
	}
}
