/*
 * Defines the status codes reported for a query exchange message. Negative values are errors:
 * archive unpacking, type detection, XML or DBF validation, and nothing found. Positive values are
 * notifications tracing the request from type detection through validation, acceptance, waiting,
 * pause, rejection and completion. Each member's Display attribute carries a Name built from an
 * ERROR or NOTIFY prefix and a colon-separated code, plus a Description in Russian.
 */
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Framework.Exchange
{
    public enum ResponseEnum
    {
        [Display(Description = "Ошибка распаковки ZIP-а(неправльный/битый ZIP)", Name = "ERROR:ZIP")] ERROR_ZIP = -1,
        [Display(Description = "Ошибка определения типа сообщения", Name = "ERROR:UNKNOWN_TYPE")] ERROR_UNKNOWN_TYPE = -2,
        [Display(Description = "XML сообщения не прошел автоматическую валидацию по схеме, или бизнес-правилам", Name = "ERROR:INVALID_REQUEST_XML")]
        ERROR_INVALID_REQUEST_XML = -3,
        [Display(Description = "DBF сообщения не прошел автоматическую валидацию по схеме, или бизнес-правилам", Name = "ERROR:INVALID_REQUEST_DBF")]
        ERROR_INVALID_REQUEST_DBF = -4,
        /// <summary>
        /// Values are not contiguous: errors jump from -4 to -11, and notifications from 3 to 11
        /// and from 17 to 21, so integer conversions cannot assume a dense range.
        /// </summary>
        [Display(Description = "Не удалось найти информацию на переданный запрос", Name = "ERROR:NOT_FOUND")] ERROR_NOT_FOUND = -11,
        [Display(Description = "Тип сообщения (код услуги) распознан", Name = "NOTIFY:TYPE_DETECTED")] NOTIFY_TYPE_DETECTED = 1,

        [Display(Description = "XML сообщения прошел автоматическую  валидацию по схеме и бизнес-правилам", Name = "NOTIFY:SUCCESS_XML_VALIDATOIN")]
        NOTIFY_SUCCESS_XML_VALIDATOIN = 2,
        [Display(Description = "DBF сообщения прошел автоматическую  валидацию по схеме и бизнес-правилам", Name = "NOTIFY:SUCCESS_DBF_VALIDATOIN")]
        NOTIFY_SUCCESS_DBF_VALIDATOIN = 3,
        [Display(Description = "Запрос принят к исполнению", Name = "NOTIFY:ACCEPTED")] NOTIFY_ACCEPTED = 11,
        [Display(Description = "Запрос ожидает действий со стороны заявителя", Name = "NOTIFY:WAIT")] NOTIFY_WAIT = 16,
        [Display(Description = "Запрос приостановлен согласно технологии обработки", Name = "NOTIFY:PAUSE")] NOTIFY_PAUSE = 17,
        [Display(Description = "Запрос был отклонен \"вручную\", причина отклонения в детализирована XML", Name = "NOTIFY:REJECTED")]
        NOTIFY_REJECTED = 21,
        [Display(Description = "Запрос выполнен успешно(результаты выполнения в XML и в дополнительных файлах)", Name = "NOTIFY:COMPLETED")]
        NOTIFY_COMPLETED = 22
    }
}
