using System;
using NLog;

namespace UniversalQuery.LocalData
{
    /// <summary>
    /// Специфический для схемы локальный источник данных.
    /// </summary>
    public interface IPartLocalDataSource : IDisposable
    {
        /// <summary>
        /// Производит инициализацию локального источника данных.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Получает <see cref="Logger"/> для данного локального источника данных.
        /// </summary>
        /// <returns>Объект <see cref="Logger"/>.</returns>
        Logger GetLogger();

        /// <summary>
        /// Попытка освобождения ресурсов.
        /// </summary>
        void TryDisposed();
    }
}
