/*
 * Holds a document's series, number, issuer and issue date, and raises PropertyChanged only when a
 * value really changes. Validation is exposed through IDataErrorInfo: the indexer passes the
 * property name to the virtual IsValid, which a subclass may override. Error always returns null,
 * so only per-property messages exist. The issue date starts as today unless the constructor
 * argument sets it.
 */
using System;
using System.ComponentModel;
using Legacy.Request.Domain.Model;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Документ: серия, номер, кем и когда выдан
    /// </summary>
    public class LegalDocument : NotifyValue, IDataErrorInfo
    {
        private string _series;
        private string _number;
        private string _issuedBy;
        private DateTime _issueDate;

        /// <summary>
        /// The parameterless form starts the issue date at today's date with no time part.
        /// </summary>
        public LegalDocument()
            : this(DateTime.Today)
        {
        }

        public LegalDocument(DateTime issueDate)
        {
            _issueDate = issueDate;
        }

        /// <summary>
        /// Серия
        /// </summary>
        [PropertyName("Серия", false)]
        public string Series
        {
            get { return _series; }
            set
            {
                if (value == _series) return;
                _series = value;
                OnPropertyChanged("Series");
            }
        }

        /// <summary>
        /// Номер
        /// </summary>
        [PropertyName("Номер", false)]
        public string Number
        {
            get { return _number; }
            set
            {
                if (value == _number) return;
                _number = value;
                OnPropertyChanged("Number");
            }
        }

        /// <summary>
        /// Кем выдан
        /// </summary>
        [PropertyName("Кем выдан", false)]
        public string IssuedBy
        {
            get { return _issuedBy; }
            set
            {
                if (value == _issuedBy) return;
                _issuedBy = value;
                OnPropertyChanged("IssuedBy");
            }
        }

        /// <summary>
        /// Дата выдачи
        /// </summary>
        [PropertyName("Дата выдачи", false)]
        public DateTime IssueDate
        {
            get { return _issueDate; }
            set
            {
                if (value == _issueDate) return;
                _issueDate = value;
                OnPropertyChanged("IssueDate");
            }
        }

        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// A binding that validates on data errors reads this indexer for each bound property; null
        /// means no error.
        /// </summary>
        public string this[string propertyName]
        {
            get { return IsValid(propertyName); }
        }

        /// <summary>
        /// Series, number and issuer are required; the issue date lies between MinDate and today.
        /// Other names have no rule and give null.
        /// </summary>
        protected virtual string IsValid(string propertyName)
        {
            switch (propertyName)
            {
                case "Series":
                    return IsRequired(Series);
                case "Number":
                    return IsRequired(Number);
                case "IssuedBy":
                    return IsRequired(IssuedBy);
                case "IssueDate":
                    // Both bounds are inclusive, so a date equal to Consts.MinDate or
                    // Consts.MaxDate passes. The message shows both bounds in Format.DateFormat.
                    if (IssueDate < Consts.MinDate || IssueDate > Consts.MaxDate)
                        return string.Format("Дата выдачи должна быть в диапазоне от {0} до {1}", Consts.MinDate.ToString(Format.DateFormat), Consts.MaxDate.ToString(Format.DateFormat));
                    // The break leads to the shared return null, so a date in range reports
                    // nothing.
                    break;
            }
            return null;
        }

        private static string IsRequired(string value)
        {
            // Whitespace-only text counts as empty. This check comes before the length check, so
            // null never reaches value.Length.
            if (string.IsNullOrWhiteSpace(value))
                return "Поле обязательно для заполнения";
            // Nothing is trimmed, so surrounding spaces count toward the length. For example, 256
            // characters give the length message, while 255 pass.
            if (value.Length > 255)
                return "Максимальная длина 255";
            return null;
        }
    }
}
