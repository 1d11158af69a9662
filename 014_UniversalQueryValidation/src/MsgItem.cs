namespace UniversalQuery.Validation
{
    using System.Xml.Serialization;

    /// <summary>
    /// Типы вывода (уровни выводимых ошибок)
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// Unknown is 0, so a new MsgItem keeps this level until one is set.
        /// </summary>
        Unknown, Info, Warn, Error, File
    }

    /// <summary>
    /// Ошибка в ходе проверки анкеты
    /// </summary>
    [XmlRoot("MsgItem")]
    public class MsgItem
    {
        /// <summary>
        /// Порядковый номер в списке ошибок
        /// </summary>
        [XmlIgnore]
        public long No { get; set; }

        /// <summary>
        /// Уровень ошибки
        /// </summary>
        [XmlAttribute("level")]
        public MsgType Level { get; set; }

        /// <summary>
        /// Раздел
        /// </summary>
        [XmlAttribute("section")]
        public string Section { get; set; }

        /// <summary>
        /// Текст ошибки
        /// </summary>
        [XmlText]
        public string Text { get; set; }

        /// <summary>
        /// The level is printed by enum name. Example: Error|Блок 3. Способ обращения, then two
        /// tabs, then the text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}|{1}|\t\t{2}", this.Level, this.Section, this.Text);
        }
    }
}
