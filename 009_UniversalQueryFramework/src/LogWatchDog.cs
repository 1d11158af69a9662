using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// Отвечает за переменные для логирования
    /// </summary>
    public struct LogWatchDog: IDisposable
    {
        /// <summary>
        /// Starts timing only after the parameters are copied, so the copying time is not counted.
        /// </summary>
        private readonly Logger _log;

        private readonly dynamic _paramObject;
        /// <summary>
        /// Уровень в котором производим логирование при достижении порога
        /// </summary>
        private readonly LogLevel _logLevel;
        /// <summary>
        /// Порог в милисекундах для выполнения метода
        /// </summary>
        private readonly double _totalMilliseconds;
        private readonly Stopwatch _time;

        /// <summary>
        /// Инициализирует экземпляр LogWatchDog
        /// </summary>
        /// <param name="log">Логгер</param>
        /// <param name="paramObject">Объект с параметрами, который будет писаться в лог. 
        /// Если объект является System.Dynamic.ExpandoObject, 
        /// то будет записан в том виде, в котором он есть, в противном случае, будут добавлены только свойства объекта</param>
        /// <param name="logLevel">Уровень логирования</param>
        /// <param name="totalMilliseconds">Пороговое значение времени для логирования</param>
        public LogWatchDog(Logger log, object paramObject, LogLevel logLevel, double totalMilliseconds)
        {
            _log = log;            
            // An ExpandoObject is kept by reference, so Dispose adds the time member to the
            // caller's own object. Any other object is copied through its public instance
            // properties, and a null object throws here.
            if (paramObject is System.Dynamic.ExpandoObject)
                _paramObject = paramObject;
            else
            {               
                dynamic exp = new System.Dynamic.ExpandoObject();
                foreach (var prop in paramObject.GetType().GetProperties())
                    ((IDictionary<String, Object>)exp).Add(prop.Name, prop.GetValue(paramObject, null));
                _paramObject = exp;
            }
            _logLevel = logLevel;
            _time = Stopwatch.StartNew();
            _totalMilliseconds = totalMilliseconds;
        }

        /// <summary>
        /// При высвобождении ресурса отправляет данные в лог
        /// </summary>
        public void Dispose()
        {
            // Logs only when the elapsed time reaches the threshold. With 500, a 499 ms run stays
            // silent and a 500 ms run is logged; a threshold of 0 always logs.
            if (_time.ElapsedMilliseconds < _totalMilliseconds)
                return;

            // Replaces any time member the parameters already carry.
            _paramObject.time = _time.ElapsedMilliseconds;
            LoggerExtention.LogParameters(_log, _paramObject, _logLevel, 3);
        }
    }
}
