using System.IO;
using CsvHelper;

namespace UniversalQuery.LocalData
{
    /// <summary>
    /// Строитель CSV соединений с локальным источником данных.
    /// </summary>
    public interface ICsvDataSourceBuilder
    {
        /// <summary>
        /// Создает объект <see cref="CsvReader"/>, использующий указанный поток ввода-вывода.
        /// </summary>
        /// <param name="sr">Поток ввода-вывода.</param>
        /// <returns>Экземпляр <see cref="CsvReader"/>.</returns>
        CsvReader CreateReader(StreamReader sr);

        /// <summary>
        /// Создает объект <see cref="CsvWriter"/>, использующий указанный поток ввода-вывода.
        /// </summary>
        /// <param name="sw">Поток ввода-вывода.</param>
        /// <returns>Экземпляр <see cref="CsvWriter"/>.</returns>
        CsvWriter CreateWriter(StreamWriter sw);
    }
}
