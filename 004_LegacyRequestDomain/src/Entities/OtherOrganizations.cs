/*
 * Holds the name and full postal address of an organization, other than a bank or post office,
 * that delivers the pension. Both setters skip values equal to the current one and otherwise
 * notify. Both properties are required and checked against ManyWordOnRusPattern by the
 * IDataErrorInfo indexer.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using UniversalQuery.Entities;
using UniversalQuery.Framework;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Иная организация
    /// </summary>
    public class OtherOrganizations : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Both fields start null, so a new instance reports both properties as required until they
        /// are set.
        /// </summary>
        private string _name;
        private string _fullAddress;

        /// <summary>
        /// Имя
        /// </summary>
        [PropertyName("Наименование организации")]
        public string Name
        {
            get { return _name; }
            set
            {
                if(string.Equals(value, _name))
                    return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Полный почтовый адрес
        /// </summary>
        [PropertyName("Полный почтовый адрес")]
        public string FullAddress
        {
            get { return _fullAddress; }
            set
            {
                if(string.Equals(value, _fullAddress))
                    return;
                _fullAddress = value;
                OnPropertyChanged("FullAddress");
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Оповещает об изменении свойства
        /// </summary>
        /// <param name="propertyName">свойство</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDataErrorInfo implementation

        public string Error { get { return null; } }

        public string this[string propertyName]
        {
            get { return IsValid(propertyName); }
        }

        private string IsValid(string propertyName)
        {
            // Any property name without a case returns null, as does a filled value that matches.
            // An ArgumentException from Regex.IsMatch is reported as a mismatch.
            switch (propertyName)
            {
                case "Name":
                    if (string.IsNullOrEmpty(Name))
                        return "Поле обязательно для заполнения";
                    try
                    {
                        if (!Regex.IsMatch(Name, RegexPattern.ManyWordOnRusPattern))
                            return "Укажите наименование на русском языке";
                    }
                    catch (ArgumentException)
                    {
                        return "Укажите наименование на русском языке";
                    }
                    break;

                // The address uses the same pattern as the name, so any text accepted as a name is
                // also accepted as an address.
                case "FullAddress":
                    if (string.IsNullOrEmpty(FullAddress))
                        return "Поле обязательно для заполнения";
                    try
                    {
                        if (!Regex.IsMatch(FullAddress, RegexPattern.ManyWordOnRusPattern))
                            return "Некорректно указан полный почтовый адрес";
                    }
                    catch (ArgumentException)
                    {
                        return "Некорректно указан полный почтовый адрес";
                    }
                    break;
            }
            return null;
        }
        #endregion
        #endregion
    }
}
