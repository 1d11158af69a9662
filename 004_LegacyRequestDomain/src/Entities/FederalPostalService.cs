/*
 * Holds the post-office delivery option: where the pension is paid and the postal organization's
 * address. Setters skip equal values and otherwise notify. Validation rejects the None delivery
 * type and requires an address that matches ManyWordOnRusPattern.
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
    /// Федеральная организация почтовой связи
    /// </summary>
    public class FederalPostalService : INotifyPropertyChanged, IDataErrorInfo
    {
        private DeliveryTypePensionEnum _typePension;
        private string _fullAddress;

        /// <summary>
        /// Конструктор
        /// </summary>
        public FederalPostalService()
        {
            // The default is AtTemporaryResidence, so TypePension is valid until None is set
            // explicitly.
            _typePension = DeliveryTypePensionEnum.AtTemporaryResidence;
        }

        /// <summary>
        /// Тип выплаты пенсии
        /// </summary>
        public DeliveryTypePensionEnum TypePension
        {
            get { return _typePension; }
            set
            {
                // Enum Equals compares values, so reassigning the same member raises nothing.
                if(value.Equals(_typePension))
                    return;
                _typePension = value;
                OnPropertyChanged("TypePension");
            }
        }

        /// <summary>
        /// Адрес организации
        /// </summary>
        [PropertyName("Адрес организации почтовой связи")]
        public string FullAddress
        {
            get { return _fullAddress; }
            set
            {
                if (string.Equals(value, _fullAddress)) 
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
            switch (propertyName)
            {
                case "TypePension":
                    // None is the only rejected value; every other member passes.
                    if (TypePension == DeliveryTypePensionEnum.None)
                        return "Выбирите место доставки";
                    break;
                case "FullAddress":
                    // The address starts null, so it reports the "required" message until filled.
                    // A pattern that throws ArgumentException gives the same message as a
                    // mismatch.
                    if (string.IsNullOrEmpty(FullAddress))
                        return "Поле обязательно для заполнения";
                    try
                    {
                        if (!Regex.IsMatch(FullAddress, RegexPattern.ManyWordOnRusPattern))
                            return "Некорректно указан адрес организации почтовой связи";
                    }
                    catch (ArgumentException)
                    {
                        return "Некорректно указан адрес организации почтовой связи";
                    }
                    break;
            }
            return null;
        }
        #endregion
        #endregion
    }
}
