using System;
using NLog;

namespace UniversalQuery.LocalData
{
    /// <summary>
    /// Строитель локального источника данных.
    /// </summary>
    public interface IPartLocalBuilder : IDisposable
    {
        /// <summary>
        /// Получает <see cref="Logger"/> для данного строителя.
        /// </summary>
        /// <returns>Объект <see cref="Logger"/>.</returns>
        Logger GetLogger();

        /// <summary>
        /// Попытка освобождения ресурсов.
        /// </summary>
        void TryDisposed();

        /// <summary>
        /// Производит построение локального источника данных.
        /// </summary>
        /// <param name="registry">Реестр локальных источников данных.</param>
        /// <param name="scheme">Схема источника данных.</param>
        void Build(LocalDataSourceRegistry registry, SchemeSource scheme);
    }
}
